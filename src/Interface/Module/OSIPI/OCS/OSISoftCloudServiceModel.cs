/*
 * Defines the JSON shapes read from the cloud service's stream endpoints: a stream, stream
 * metadata and a single reading. It also holds an empty plugin class that MEF exports together
 * with descriptive metadata.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.Composition;
using System.Linq;
using UBIK.Injection;

namespace UBIK.Interface.Module.OSIPI.OCS
{
    public class OcsStream
    {
        public string Name { get; set; }

        public string Description { get; set; }

        [JsonIgnore] public PiTypes Type { get; set; }

        /// <summary>
        /// Only the setter does work: during deserialization the TypeId text after its first three
        /// characters is parsed into PiTypes, so a remainder of "Double" sets Type to
        /// PiTypes.Double. An unknown or too-short value throws. The getter returns null.
        /// </summary>
        [JsonProperty("TypeId")] private string piType { get => null; set => Type = (PiTypes)Enum.Parse(typeof(PiTypes), value.Substring(3)); }

        public string Id { get; set; }
    }

    public class OcsStreamMetaData
    {
        public string Tag { get; set; }

        public string SourceTag { get; set; }

        public string PointId { get; set; }

        public string Step { get; set; }

        public string EngUnits { get; set; }

        public string PointSource { get; set; }

        public string PointType { get; set; }
    }

    public class OcsReading
    {
        public string StreamId { get; set; }

        public DateTime TimeStamp { get; set; }

        public object Value { get; set; }
    }

    /// <summary>
    /// MEF exports it under the IUbikPlugin contract, and the ExportMetadata entries travel with
    /// the export.
    /// </summary>
    [Export(typeof(IUbikPlugin))]
    [ExportMetadata("ID", "1528fd89-44d0-48bc-8d8e-0d634fe96479")]
    [ExportMetadata("Type", typeof(OCSLiveValueModule))]
    [ExportMetadata("Name", "OSIPI.OCS")]
    [ExportMetadata("Description", "OSIsoft Cloud Services PI Values Support for UBIK.Interface.Module.OSIPI.")]
    [ExportMetadata("Version", 1)]
    [ExportMetadata("Company", "Fentalin GmbH")]
    [ExportMetadata("MinimumKernelVersion", "3.5.0.0")]
    [ExportMetadata("TargetApplication", TargetApplication.All)]
    public class OCSLiveValueModule : IUbikPlugin
    {

    }
}
