/*
 * A variant of the OSI PI server meta class. It inherits from SERVER_LIVEVALUE instead of SERVER
 * and declares only the formatting and trimming properties. It reuses the base constructor and the
 * base UID.
 */
using System;
using System.Collections.Generic;
using UBIK.Kernel;

namespace UBIK.Data.SystemDefinitions
{
    public class OSIPiServerMetaClass440 : OSIPiServerMetaClass
    {
        public OSIPiServerMetaClass440(UBIKEnvironment environment)
            : base(environment)
        {
        }

        /// <summary>
        /// Called from the base constructor before this constructor's empty body runs, so it
        /// returns a fixed list that needs no instance state.
        /// </summary>
        protected override List<Guid> GetMetaProperties()
        {
            return new List<Guid>()
            {
                LiveValueMetaProperties.PROPERTY_UID_FORMATTING_CULTURE
                ,LiveValueMetaProperties.PROPERTY_UID_TRIM_LEADING_ZEROES
            };
        }

        public override MetaClass Inheritance
        {
            get
            {
                return Environment.GetSystemMetaClass(SystemObjects.SERVER_LIVEVALUE);
            }
            set
            {
            }
        }

        public override MetaClassTypes ClassType
        {
            get
            {
                return MetaClassTypes.Serverconfiguration;
            }
            set
            {
            }
        }
    }
}
