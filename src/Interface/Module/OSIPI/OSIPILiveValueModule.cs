/*
 * Registers OSI PI as an exported plugin of the generic live-value server. The factory overrides
 * tie in the OSI PI types: OSIPIDatapoint wraps each datapoint item, OSIPIServer wraps each server
 * item, and OSIPIDataService is built from a server configuration and its datapoints. Both meta
 * class lookups go through Environment. Initialize must run before them, and after Terminate they
 * no longer have an environment.
 */
using System;
using System.ComponentModel.Composition;
using System.Runtime.InteropServices;
using UBIK.Data.SystemDefinitions;
using UBIK.Injection;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;
using UBIK.LiveValues;

namespace UBIK.Interface.Module.OSIPI
{
    [Export(typeof(IUbikPlugin))]
    [ExportMetadata("ID", MODULE_ID)]
    [ExportMetadata("Type", typeof(OSIPILiveValueModule))]
    [ExportMetadata("Name", "OSIPILiveValueServer")]
    [ExportMetadata("Description", "OSIPI Live Value Server")]
    [ExportMetadata("Version", 1)]
    [ExportMetadata("Company", "Fentalin GmbH")]
    [ExportMetadata("MinimumKernelVersion", "2.5.0.0")]
    [ExportMetadata("TargetApplication", TargetApplication.Server)]
    public class OSIPILiveValueModule : LiveValueServer, IUbikModule, IUbikPlugin
    {
        /// <summary>
        /// The same string is the export metadata ID and, through ID, the module id that the OSI PI
        /// meta classes pass to SetModuleId.
        /// </summary>
        public const string MODULE_ID = "07B54554-BFFF-411B-B0E7-17DA30E305A7";

        /// <summary>
        /// Parses the string again on every access, so each call returns a new but equal Guid.
        /// </summary>
        public static Guid ID => Guid.Parse(OSIPILiveValueModule.MODULE_ID);

        public void Initialize(UBIKEnvironment environment)
        {
            // Rejects null here, so Initialized returning true means the environment was set.
            if (environment == null)
            {
                throw new ArgumentNullException("Environment must not be null!");
            }

            Environment = environment;
        }

        public bool Initialized()
        {
            return (Environment != null);
        }

        public void Terminate()
        {
            // Clears the environment, so Initialized returns false until Initialize is called
            // again.
            Environment = null;
        }

        protected override IDataPointConfiguration CreateDataPointConfigurationInstance(UBIK.Content.ContentClass item)
        {
            return new OSIPIDatapoint(item);
        }

        protected override DataService CreateDataService(ILiveValueServerConfiguration server,
            System.Collections.Generic.List<IDataPointConfiguration> dataPoints)
        {
            // The service receives the server configuration together with the datapoint
            // configurations that the base class hands over.
            return new OSIPIDataService(server, dataPoints);
        }

        protected override ILiveValueServerConfiguration CreateServerConfiguration(UBIK.Content.ContentClass server)
        {
            return new OSIPIServer(server);
        }

        protected override MetaClass GetDataPointMetaClass()
        {
            // Resolves the class through the datapoint meta class UID from the current
            // Environment.
            return OSIPIDatapoint.DataPointMetaClass(Environment);
        }

        protected override MetaClass GetServerMetaClass()
        {
            return OSIPIServer.ServerMetaClass(Environment);
        }

        public UBIK.Data.ISystemDefinitionProvider SystemDefinitionsProvider => OSIPiystemDefinitionProvider.Instance;
    }
}
