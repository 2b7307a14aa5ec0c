/*
 * Creates or updates a data point object for each stream that the cloud service lists for a
 * configured server. The server object must have USE_OCS set to true and supply the connection and
 * namespace values. A single stream metadata request is then made. Each stream is matched to an
 * existing instance of the data point meta class by OCS_ID, or a new instance is created, and its
 * name, description, type and server link are written and saved.
 */
using System;
using System.Linq;
using UBIK.Data.SystemDefinitions;
using UBIK.Kernel;
using UBIK.Kernel.DataModel.ConfigurationSchema;

namespace UBIK.Interface.Module.OSIPI.OCS
{
    public class OcsDatapointCreator
    {
        /// <summary>
        /// Returns nothing, and changes nothing when the server object is missing, USE_OCS is
        /// false, any setting is absent, or the metadata request fails.
        /// </summary>
        public static void UpdateDataPointsWithOcsMetaData(UBIKEnvironment environment, Guid serverUid)
        {
            MetaClass mcObject = environment.UBIKDataFactory().MetaClass(OSIPiDataPointMetaClass.UID);
            RelationalObject server = environment.UBIKDataFactory().ContentObject(serverUid);

            // The && chain short-circuits, so each setting is read only after the earlier ones
            // succeed, and every out variable is definitely assigned inside the block.
            if (server != null && server.TryGetValue<bool>("USE_OCS", out bool use_ocs) && use_ocs &&
                 server.TryGetValue<string>("RESOURCE_URI", out string resourceUri) &&
                 server.TryGetValue<string>("TENANT_ID", out string tenantId) &&
                 server.TryGetValue<string>("CLIENT_ID", out string clientId) &&
                 server.TryGetValue<string>("CLIENT_SECRET", out string clientSecret) &&
                 server.TryGetValue<string>("API_VERSION", out string apiVersion) &&
                 server.TryGetValue<string>("OCS_NAMESPACE", out string ns))
            {
                var service = new OcsService(resourceUri, tenantId, clientId, clientSecret, apiVersion);

                if (service.GetStreamsMeta(new OcsService.GetStreamsMetaParameter { Namespace = ns }, out OcsService.GetStreamsMetaReturn retVal))
                {
                    if (retVal?.Streams != null)
                    {
                        // Read once before the loop and searched linearly for each stream.
                        var instances = mcObject.Instances();

                        foreach (var stream in retVal.Streams)
                        {
                            if (stream != null)
                            {
                                RelationalObject rObject = null;
                                if (instances != null && instances.Count > 0)
                                {
                                    // Matching on OCS_ID lets a rerun update the object already
                                    // stored for a stream instead of creating another one.
                                    rObject = instances.FirstOrDefault(x => x.TryGetValue<string>("OCS_ID", out string id) && id == stream.Id);
                                }

                                if (rObject == null)
                                {
                                    rObject = mcObject.CreateNewInstance();
                                }

                                if (rObject != null)
                                {
                                    rObject.TrySetValue<string>(SystemStrings.ObjectName, stream.Name);
                                    rObject.TrySetValue<string>(SystemStrings.ObjectDesc, stream.Description);

                                    rObject.TrySetValue<string>("OCS_ID", stream.Id);
                                    // Stores the enum name, such as "Double", not the raw TypeId,
                                    // because OcsStream drops its first three characters.
                                    rObject.TrySetValue<string>("TYPE_ID", stream.Type.ToString());
                                    rObject.TrySetValue<Guid>("LK_OSIPI_SERVER", serverUid);

                                    // Maps the type into the codes written to TYPE: 1 for Boolean,
                                    // 4 for the floating point types, 2 for String and 3 for the
                                    // integer types. Any other PiTypes member leaves TYPE as it
                                    // was.
                                    switch (stream.Type)
                                    {
                                        case PiTypes.Boolean: rObject.TrySetValue<int>("TYPE", 1); break;
                                        case PiTypes.Single:
                                        case PiTypes.Float16:
                                        case PiTypes.Float32:
                                        case PiTypes.Float64:
                                        case PiTypes.Double: rObject.TrySetValue<int>("TYPE", 4); break;
                                        case PiTypes.String: rObject.TrySetValue<int>("TYPE", 2); break;
                                        case PiTypes.Byte:
                                        case PiTypes.Int16:
                                        case PiTypes.UInt16:
                                        case PiTypes.Int32:
                                        case PiTypes.UInt32: rObject.TrySetValue<int>("TYPE", 3); break;
                                    }

                                    // Saves each stream as it goes, with no catch here, so objects
                                    // saved before a later exception stay saved.
                                    rObject.Save();
                                }
                            }
                        }
                    }
                }
            }
        }
    }
}
