using System.Linq;
using System.Text.Json.Nodes;
using UBIK.Interface.Module.OSIPI.Client;
using UBIK.Interface.Module.OSIPI.PiWebApiDataModel;
using Xunit;

public class WebApiTests
{
    [Fact]
    public void DataPointsOfEachTypeGiveValueAndAttributes()
    {
        using var fixture = new Fixture();
        var server = fixture.WebApiServer();
        fixture.Point(server, "ST301.STATE", 2);
        fixture.Point(server, "FQ201.CNT", 3);
        fixture.Point(server, "TIC101.PV", 4);

        var (service, values) = fixture.ReadAll();

        // Types 2, 3 and 4 give a string, an int and a float. Only the float carries two digits,
        // and the string gets no unit or formatted text. With the en-US culture the count is
        // written as 1,234 with no decimals.
        Assert.Equal(new object[] { "Running", 1234, 21.5f }, values.Select(v => v.Value));
        Assert.Equal(new object[] { null, "pcs", "°C" }, values.Select(v => Fixture.Attribute(v, "UNIT")));
        Assert.Equal(new object[] { 0, 0, 2 }, values.Select(v => Fixture.Attribute(v, "DIGITS")));
        Assert.Equal(new object[] { null, "1,234 pcs", "21.50 °C" }, values.Select(v => Fixture.Attribute(v, "FORMATTED")));
        // A read with no failure leaves LastError null, because Read clears it before fetching
        // each value.
        Assert.Null(service.LastError);
    }

    [Theory]
    [InlineData("TIC101.PV", 7)]
    [InlineData("NO.SUCH.POINT", 4)]
    public void UnknownTypeOrPointGivesNoValueAndAnError(string name, int type)
    {
        using var fixture = new Fixture();
        fixture.Point(fixture.WebApiServer(), name, type);

        var (service, values) = fixture.ReadAll();

        Assert.Null(values.Single().Value);
        Assert.Equal($"Error Read variable '{name}' of type '{type}'", service.LastError);
    }

    /// <summary>
    /// The rows send the right login, a wrong password, and an empty login name with a key as the
    /// password; the first and last are expected to be accepted. Each row is checked for a data
    /// point and an attribute point alike.
    /// </summary>
    [Theory]
    [InlineData(null, "pi-secret", true)]
    [InlineData(null, "wrong", false)]
    [InlineData("", "key-4711", true)]
    public void LoginIsCheckedForDataPointsAndAttributes(string loginName, string password, bool accepted)
    {
        using var fixture = new Fixture();
        var server = fixture.WebApiServer(password);
        server.TrySetValue("LOGINNAME", loginName ?? "piuser");
        fixture.Point(server, "TIC101.PV", 4);
        fixture.Point(server, "Plant|Reactor1|Pressure", 4, 1);

        var (_, values) = fixture.ReadAll();

        Assert.All(values, v => Assert.Equal(accepted, v.Value != null));
    }

    [Fact]
    public void AttributesOfTypeBoolAndFloatGiveValueAndAttributes()
    {
        using var fixture = new Fixture();
        var server = fixture.WebApiServer();
        // Type 1 with source 1 reads a boolean attribute. The pressure attribute's single digit
        // makes 3.25 come out as 3.2 in the formatted text.
        fixture.Point(server, "Plant|Reactor1|Running", 1, 1);
        fixture.Point(server, "Plant|Reactor1|Pressure", 4, 1);

        var (_, values) = fixture.ReadAll();

        Assert.Equal(new object[] { true, 3.25f }, values.Select(v => v.Value));
        Assert.Equal(new object[] { null, "bar" }, values.Select(v => Fixture.Attribute(v, "UNIT")));
        Assert.Equal(new object[] { 0, 1 }, values.Select(v => Fixture.Attribute(v, "DIGITS")));
        Assert.Equal(new object[] { null, "3.2 bar" }, values.Select(v => Fixture.Attribute(v, "FORMATTED")));
    }

    [Fact]
    public void ClientFindsServersPointsAndTrends()
    {
        using var fixture = new Fixture();
        var client = new PiWebApiClient("PI01", fixture.Url, "piuser", "pi-secret");

        Assert.Equal(new[] { "F1DSPI01" }, client.TryGetDataservers().Items.Select(s => s.WebId));
        Assert.True(client.TryGetDataserverByWebID("F1DSPI01", out var dataServer));
        Assert.Equal("F1DSPI01", dataServer.WebId);
        Assert.False(client.TryGetDataserverByWebID("F1DSNONE", out _));
        // The wildcard T?*.PV is expected to match TIC101.PV and TI102.PV, in that order.
        Assert.True(client.TryGetDatapointsByWildcard("T?*.PV", out var points));
        Assert.Equal(new[] { "F1DPTIC101", "F1DPTI102" }, points.Items.Select(p => p.WebId));

        // The entry whose value is an object is dropped by OSIPiJsonConverter.
        Assert.True(client.TryGetPlotDataByName("TIC101.PV", "2026-12-13T08:00:00Z", out ValuesFloat32 plot));
        Assert.Equal(new[] { 20.25f, 21.5f }, plot.Items.Select(v => v.Value));
        // Recorded data from the later start time holds only the second of the two plot values.
        Assert.True(client.TryGetTrendDataByName("TIC101.PV", "2026-12-13T08:05:00Z", false, out ValuesFloat32 recorded));
        Assert.Equal(new[] { 21.5f }, recorded.Items.Select(v => v.Value));

        // A 64-bit point keeps its digits; a point type the client does not read gives no value.
        Assert.True(client.TryGetDatapointValueByName("TI102.PV", out double precise, out _, out _));
        Assert.Equal(0.0123456, precise);
        fixture.Data["Dataservers"]![0]!["Points"]![1]!["PointType"] = "Timestamp";
        Assert.False(client.TryGetDatapointValueByName("FQ201.CNT", out int _, out _, out _));

        // Values and plot data read from several threads through one client.
        Assert.All(Enumerable.Range(0, 40).AsParallel().WithDegreeOfParallelism(8).Select(i =>
            client.TryGetDatapointValueByName("TIC101.PV", out float _, out _, out _) && client.TryGetPlotDataByName("TIC101.PV", "2026-12-13T08:00:00Z", out ValuesFloat32 _)), Assert.True);
    }

    [Fact]
    public void ResponseProxyUrlRewritesTheLinks()
    {
        using var fixture = new Fixture();
        fixture.Data["LinkBase"] = "http://historian.invalid/";
        var client = new PiWebApiClient("PI01", fixture.Url, "piuser", "pi-secret") { ResponseProxyURL = "http://historian.invalid/" };

        Assert.True(client.TryGetDatapointValueByName("TIC101.PV", out float value, out string unit, out int digits));
        Assert.Equal((21.5f, "°C", 2), (value, unit, digits));
    }

    [Fact]
    public void AttributeClientReadsAndCachesAttributes()
    {
        using var fixture = new Fixture();
        var client = new PiWebApiAttributeClient("PI01", fixture.Url, "piuser", "pi-secret");

        Assert.True(client.TryGetAttributeValueByName("Plant|Reactor1|Pressure", out AttributeModel attribute, out AttributeValue<double> piValue, out double value));
        Assert.Equal(("Double", "bar", 3.25, "bar"), (attribute.Type, attribute.EngineeringUnits, value, piValue.UnitsAbbreviation));

        fixture.Data["Dataservers"]![0]!["Attributes"]!.AsArray().Clear();
        Assert.True(client.TryGetAttributeByName<double>("Plant|Reactor1|Pressure", out var cached));
        Assert.Same(attribute, cached);
        Assert.False(client.TryGetAttributeByName<double>("Plant|Reactor1|Running", out _));
    }
}
