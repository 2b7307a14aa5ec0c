/*
 * Defines the system meta class for OSI PI datapoint configuration. The constructor sets its
 * identity, names and owning module, and registers two meta properties: the server link and the
 * source. The overrides fix the parent class to the live-value datapoint system class and the
 * class type to server configuration. Both setters are empty, so assigning either property has no
 * effect.
 */
using System;
using System.Collections.Generic;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;

namespace UBIK.Data.SystemDefinitions
{
    public class OSIPiDataPointMetaClass : SystemDesignMetaClass
    {
        private const string NAME = "OSIPI_DATAPOINT";
        private const string NAMESPACE = "System.Interface.OSIPI";
        private const string DESCRIPTION = "OsiPi Datapoint Configuration";

        public OSIPiDataPointMetaClass(UBIKEnvironment environment)
        {
            // UID is a static field, so it is initialized before this constructor first runs and
            // can be passed here safely.
            InitUidAndEnvironment(UID, environment);
            InitStrings(NAME, NAMESPACE, DESCRIPTION);
            SetModuleId(OSIPILiveValueModule.ID);
            // These GUIDs are the same fields that OSIPiMetaProperties.DefineSystemMetaProperties
            // uses when it creates the properties.
            DefineMetaProperties(new List<Guid>()
            {
                OSIPiMetaProperties.PROPERTY_UID_LK_OSIPI_SERVER
                ,OSIPiMetaProperties.PROPERTY_UID_OSIPI_SOURCE
            });
        }

        public static Guid UID = new Guid("e4955ca8-2c6f-345c-de67-ec8ef087dbdb");

        public override MetaClass Inheritance
        {
            get
            {
                // The parent is looked up from Environment on every get, so it depends on
                // InitUidAndEnvironment having run.
                return Environment.GetSystemMetaClass(SystemObjects.DATA_POINT_LIVEVALUE);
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
