/*
 * Checks how the module fits into the host without a historian: MEF discovery of the two exported
 * plug-ins by their Name metadata, and the Initialized flag across Initialize and Terminate. It
 * also checks the schema that installing the system definitions creates, and how the server and
 * data-point wrappers read their records, including the defaults they give when a property is
 * unset.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using UBIK.Content;
using UBIK.Data.SystemDefinitions;
using UBIK.Injection;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;
using UBIK.Runtime;
using Xunit;

public class HostTests
{
    [Fact]
    public void MefFindsBothPluginsWithTheirNames()
    {
        // The catalog covers only the module's assembly, so exactly the two plug-ins named below
        // must be exported from it.
        var container = new CompositionContainer(new AssemblyCatalog(typeof(OSIPILiveValueModule).Assembly));
        var plugins = container.GetExports<IUbikPlugin, IDictionary<string, object>>().ToList();

        Assert.Equal(new[] { "OSIPI.OCS", "OSIPILiveValueServer" }, plugins.Select(p => (string)p.Metadata["Name"]).OrderBy(n => n));
        Assert.Contains(plugins, p => p.Value is OSIPILiveValueModule);
    }

    [Fact]
    public void InitializeAndTerminateSetInitialized()
    {
        IUbikModule module = new OSIPILiveValueModule();
        Assert.False(module.Initialized());
        module.Initialize(new UBIKEnvironment());
        Assert.True(module.Initialized());
        module.Terminate();
        Assert.False(module.Initialized());
        Assert.Throws<ArgumentNullException>(() => module.Initialize(null));
    }

    [Fact]
    public void InstallGivesClassesPropertiesListReferenceAndModuleEntry()
    {
        using var fixture = new Fixture();
        var environment = fixture.Environment;
        var serverClass = OSIPIServer.ServerMetaClass(environment);
        var pointClass = OSIPIDatapoint.DataPointMetaClass(environment);

        Assert.IsType<OSIPiServerMetaClass440>(serverClass);
        // Both meta classes derive from the host's live-value system classes. The server class
        // lists exactly the formatting-culture and leading-zero-trim properties, in that order.
        Assert.Same(environment.GetSystemMetaClass(SystemObjects.SERVER_LIVEVALUE), serverClass.Inheritance);
        Assert.Equal(new[] { LiveValueMetaProperties.PROPERTY_UID_FORMATTING_CULTURE, LiveValueMetaProperties.PROPERTY_UID_TRIM_LEADING_ZEROES }, serverClass.MetaProperties);
        Assert.Same(environment.GetSystemMetaClass(SystemObjects.DATA_POINT_LIVEVALUE), pointClass.Inheritance);
        Assert.Equal("OSIPI_DATAPOINT", pointClass.Name);

        // The server link is an indexed property, and its reference record names the server meta
        // class through its RunTypeID value.
        var link = environment.MetaProperties[OSIPiMetaProperties.PROPERTY_UID_LK_OSIPI_SERVER];
        Assert.Equal(("LK_OSIPI_SERVER", PropertyIndexTypes.indexed), (link.Name, link.IndexType));
        var reference = (Reference)environment.Records[link.MetaReferenceID];
        Assert.Equal("REF_OSIPI_SERVER", reference.Name);
        Assert.True(reference.TryGetValue(SystemStrings.RunTypeID, out Guid? target));
        Assert.Equal(serverClass.UID, target);

        // The source list maps 0 and 1 onto the values that OSIPISources.Datapoints and
        // OSIPISources.Attributes stand for in the data-point wrapper.
        var source = environment.MetaProperties[OSIPiMetaProperties.PROPERTY_UID_OSIPI_SOURCE];
        Assert.Equal(new Dictionary<int, string> { [0] = "Datapoints", [1] = "Attributes" }, environment.SelectiveLists[source.SelectiveListID].Items);

        // The module's own record sits under its ID and carries the plug-in name and two
        // international descriptions.
        var entry = environment.Records[OSIPILiveValueModule.ID];
        Assert.Equal("OSIPILiveValueServer", entry.Name);
        Assert.Equal(2, entry.InternationalDescriptions.Count);

        // CreateNewInstance returns the generated record types that Fixture casts to.
        Assert.IsType<OSIPI_SERVER>(serverClass.CreateNewInstance());
        Assert.IsType<OSIPI_DATAPOINT>(pointClass.CreateNewInstance());
    }

    [Fact]
    public void ServerConfigurationReadsTheRecord()
    {
        using var fixture = new Fixture();
        // Sets every property the wrapper reads, so each getter can be checked against its record
        // value.
        var record = fixture.Server(("URL", "http://historian/"), ("LOGINNAME", "user"), ("PASSWORD", "pw"), ("UPDATE_INTERVAL", 500),
            ("FORMATTING_CULTURE", "de-DE"), ("TRIM_LEADING_ZEROES", true), ("USE_OCS", true), ("RESOURCE_URI", "http://cloud"),
            ("TENANT_ID", "t"), ("CLIENT_ID", "c"), ("CLIENT_SECRET", "s"), ("API_VERSION", "v1"), ("OCS_NAMESPACE", "ns"));
        var server = new OSIPIServer(record);

        Assert.Equal(("PI01", "user", "pw", true, 500, "http://historian/"), (server.Name, server.LoginName, server.Password, server.Active, server.UpdateInterval, server.WebApiUrl));
        Assert.Equal(("de-DE", true, true), (server.FormattingCulture, server.TrimLeadingZeroes, server.UseOcs));
        Assert.Equal(("http://cloud", "t", "c", "s", "v1", "ns"), (server.ResourceUri, server.TenantId, server.ClientId, server.ClientSecret, server.ApiVersion, server.OcsNamespace));

        // A plain SERVER record has none of the module's properties, which shows the wrapper's
        // defaults: false, an interval of -1 and null strings.
        var unset = new OSIPIServer((ContentClass)fixture.Environment.GetSystemMetaClass(SystemObjects.SERVER).CreateNewInstance());
        Assert.Equal((false, -1, null, false, null), (unset.Active, unset.UpdateInterval, unset.LoginName, unset.UseOcs, unset.TenantId));
    }

    [Fact]
    public void DataPointConfigurationReadsTheRecord()
    {
        using var fixture = new Fixture();
        var server = fixture.Server();
        var point = new OSIPIDatapoint(fixture.Point(server, "TIC101.PV", 4, 1, "S-1"));

        Assert.Equal((server.UID, "TIC101.PV", 4, "S-1", OSIPISources.Attributes), (point.Server, point.Name, point.Type, point.OcsId, point.OSIPISource));

        // An unset TYPE reads as -1 rather than 0, and an unset source falls back to Datapoints.
        var unset = new OSIPIDatapoint(OSIPIDatapoint.DataPointMetaClass(fixture.Environment).CreateNewInstance());
        Assert.Equal((Guid.Empty, null, -1, null, OSIPISources.Datapoints), (unset.Server, unset.Name, unset.Type, unset.OcsId, unset.OSIPISource));
    }
}
