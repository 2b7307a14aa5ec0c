using System;
using System.Linq;
using System.Threading;
using UBIK.Interface.Module.OSIPI;
using UBIK.Interface.Module.OSIPI.OCS;
using Xunit;

public class CloudTests
{
    [Fact]
    public void CloudServerGivesLastValueUnitAndFormattedButNoAttributes()
    {
        using var fixture = new Fixture();
        fixture.Data["Tenants"]![0]!["Clients"]![0]!["Secret"] = "s+cr&t=1";
        var server = fixture.CloudServer();
        server.TrySetValue("CLIENT_SECRET", "s+cr&t=1");
        fixture.Point(server, "Feed flow", 4, 0, "FIC401.PV");
        // Source 1 on a cloud server is expected to give no value and no attributes, even though
        // it names the same stream as the first point.
        fixture.Point(server, "Plant|Reactor1|Pressure", 4, 1, "FIC401.PV");

        var (_, values) = fixture.ReadAll();

        Assert.Equal(12.75, values[0].Value);
        Assert.Equal(new DateTime(2026, 12, 13, 8, 10, 0), values[0].ReadTimeStamp.ToUniversalTime());
        Assert.Equal(("m3/h", "12.75 m3/h"), (Fixture.Attribute(values[0], "UNIT"), Fixture.Attribute(values[0], "FORMATTED")));
        Assert.Null(values[1].Value);
        Assert.Empty(values[1].Attributes);

        var service = new OcsService(fixture.Url.TrimEnd('/'), "tenant-1", "client-1", "s+cr&t=1", "v1");
        Assert.False(service.GetLatestValue(new OcsService.GetLatestValueParameter { Namespace = "plant", StreamId = "NO.SUCH" }, out _));
    }

    [Fact]
    public void ExpiredTokenLeadsToANewSignIn()
    {
        using var fixture = new Fixture();
        fixture.Data["TokenLifetimeSeconds"] = 1.0;
        fixture.Point(fixture.CloudServer(), "Feed flow", 4, 0, "FIC401.PV");
        var (service, values) = fixture.ReadAll();
        Assert.Equal(12.75, values.Single().Value);

        // Waits past the one-second token lifetime set above, so this read can only succeed after
        // a new sign-in.
        Thread.Sleep(1500);

        Assert.Equal(12.75, service.Read(service.DataPoints.Single()).Value);
    }

    [Fact]
    public void DataPointsAreCreatedFromStreamsAndUpdatedOnTheNextRun()
    {
        using var fixture = new Fixture();
        var server = fixture.CloudServer();
        var pointClass = OSIPIDatapoint.DataPointMetaClass(fixture.Environment);

        OcsDatapointCreator.UpdateDataPointsWithOcsMetaData(fixture.Environment, server.UID);
        var points = pointClass.Instances().Select(p => new OSIPIDatapoint(p)).OrderBy(p => p.OcsId).ToList();
        Assert.Equal(new[] { ("FIC401.PV", "Feed flow", 4), ("LI402.PV", "Tank level", 3) }, points.Select(p => (p.OcsId, p.Name, p.Type)));
        Assert.All(points, p => Assert.Equal(server.UID, p.Server));

        // Renames the first stream in the live data and runs the creator again; exactly two names
        // remain, so the existing record is updated and no record is added.
        fixture.Data["Tenants"]![0]!["Namespaces"]![0]!["Streams"]![0]!["Name"] = "Feed flow 2";
        OcsDatapointCreator.UpdateDataPointsWithOcsMetaData(fixture.Environment, server.UID);
        Assert.Equal(new[] { "Feed flow 2", "Tank level" }, pointClass.Instances().Select(p => new OSIPIDatapoint(p).Name).OrderBy(n => n));
    }
}
