/*
 * Builds the two system meta properties of the OSI PI datapoint class and returns them as a new
 * list. The first is an object link to a server. The second is a selective-list item naming the
 * data source. The namespace, names and GUIDs are public so that the meta class and the content
 * wrappers share the same keys.
 */
using System;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;

namespace UBIK.Data.SystemDefinitions
{
    public class OSIPiMetaProperties
    {
        public static UBIKClassList<MetaProperty> DefineSystemMetaProperties(UBIKEnvironment environment)
        {
            var metaProperties = new UBIKClassList<MetaProperty>();

            var LK_SERVER = SystemDesignMetaProperty.CreateSystemDesignMetaProperty(environment,
                PropertyTypes.UBIKObject
                ,PROPERTY_NAME_LK_OSIPI_SERVER
                ,NS_SYSTEM_INTERFACE_OSIPI
                ,PROPERTY_UID_LK_OSIPI_SERVER);
            // Of the two properties, only the server link is marked as indexed.
            LK_SERVER.IndexType = PropertyIndexTypes.indexed;
            // Ties the link to the server reference defined in OSIPiSystemDefinitions_V400.
            LK_SERVER.SetMetaReferenceID(OSIPiSystemDefinitions_V400.SERVER_REF_UID);
            metaProperties.Add(LK_SERVER);

            var OSIPI_SOURCE = SystemDesignMetaProperty.CreateSystemDesignMetaProperty(environment,
                PropertyTypes.SelectivelistItem
                ,PROPERTY_NAME_OSIPI_SOURCE
                ,NS_SYSTEM_INTERFACE_OSIPI
                ,PROPERTY_UID_OSIPI_SOURCE);
            // Allowed values come from this selective list, and OSIPIDatapoint casts the stored
            // int straight to OSIPISources.
            OSIPI_SOURCE.SetSelectiveList(OSIPiSystemDefinitions_V400.OSIPI_SOURCE_SELECTIVELIST_UID);
            metaProperties.Add(OSIPI_SOURCE);

            return metaProperties;
        }

        public const string NS_SYSTEM_INTERFACE_OSIPI = "System.Interface.OSIPI";
        /// <summary>
        /// OSIPIDatapoint passes the PROPERTY_NAME_* strings as keys to TryGetValue, so renaming
        /// them changes what it reads.
        /// </summary>
        public const string PROPERTY_NAME_LK_OSIPI_SERVER = "LK_OSIPI_SERVER";
        public static Guid PROPERTY_UID_LK_OSIPI_SERVER = Guid.Parse("62db815d-7a6a-1c3a-d9d6-06f3f5b84324");
        public const string PROPERTY_NAME_OSIPI_SOURCE = "OSIPI_SOURCE";
        public static Guid PROPERTY_UID_OSIPI_SOURCE = Guid.Parse("b9e98de0-dd16-4e9b-87c9-df225022db38");
    }
}
