/*
 * Defines the system meta class for OSI PI server configuration, with SystemObjects.SERVER as its
 * parent. The constructor gets its property list from the virtual GetMetaProperties, so a subclass
 * can swap the set without repeating the rest of the setup. OSIPIServer uses UID to look this
 * class up.
 */
using System;
using System.Collections.Generic;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;

namespace UBIK.Data.SystemDefinitions
{
    public class OSIPiServerMetaClass : SystemDesignMetaClass
    {
        private const string NAME = "OSIPI_SERVER";
        private const string NAMESPACE = "System.Interface.OSIPI";
        private const string DESCRIPTION = "OsiPi Server Configuration";

        public OSIPiServerMetaClass(UBIKEnvironment environment)
        {
            InitUidAndEnvironment(UID, environment);
            InitStrings(NAME, NAMESPACE, DESCRIPTION);
            SetModuleId(OSIPILiveValueModule.ID);
            // This virtual call runs the subclass override before the subclass constructor body
            // runs, so an override must not rely on subclass fields.
            DefineMetaProperties(GetMetaProperties());
        }

        /// <summary>
        /// Returns seven properties: active flag, login name, password, URL, update interval,
        /// formatting culture and trim-leading-zeroes. OSIPIServer reads the same seven through the
        /// OSIPI_SERVER runtime type.
        /// </summary>
        protected virtual List<Guid> GetMetaProperties()
        {
            return new List<Guid>()
            {
                LiveValueMetaProperties.PROPERTY_UID_ACTIVE
                ,SessionMetaProperties.PROPERTY_UID_LOGINNAME
                ,SessionMetaProperties.PROPERTY_UID_PASSWORD
                ,LiveValueMetaProperties.PROPERTY_UID_URL
                ,LiveValueMetaProperties.PROPERTY_UID_UPDATE_INTERVAL
                ,LiveValueMetaProperties.PROPERTY_UID_FORMATTING_CULTURE
                ,LiveValueMetaProperties.PROPERTY_UID_TRIM_LEADING_ZEROES
            };
        }

        /// <summary>
        /// OSIPiServerMetaClass440 declares no UID of its own, so it shares this value.
        /// </summary>
        public static Guid UID = new Guid("f8d22c34-fb6f-94fc-e78e-417042f3cec5");

        public override MetaClass Inheritance
        {
            get
            {
                return Environment.GetSystemMetaClass(SystemObjects.SERVER);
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
