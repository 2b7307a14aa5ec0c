using System;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using Historian;
using Microsoft.AspNetCore.Builder;
using UBIK.Interface.LiveValues;
using UBIK.Interface.Module.OSIPI;
using UBIK.Kernel;
using UBIK.LiveValues;
using UBIK.Runtime;

/// <summary>
/// The host's part for the tests: an environment with the module's schema, records, and the
/// historian stand-in on a free port.
/// </summary>
public sealed class Fixture : IDisposable
{
    public JsonObject Data { get; } = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "sample-data.json")))!.AsObject();

    public UBIKEnvironment Environment { get; } = new UBIKEnvironment();

    public OSIPILiveValueModule Module { get; } = new OSIPILiveValueModule();

    private WebApplication historian;

    public Fixture()
    {
        Module.Initialize(Environment);
        Module.SystemDefinitionsProvider.Install(Environment);
    }

    /// <summary>
    /// Starts the stand-in on the data as it stands and gives its address.
    /// </summary>
    public string Url
    {
        get
        {
            historian ??= HistorianServer.Start(Data, 0);
            return historian.Urls.First() + "/";
        }
    }

    /// <summary>
    /// Each record starts with NAME PI01 and ACTIVE true, so Start opens a service for it. The
    /// values passed in are set afterwards and can override both.
    /// </summary>
    public OSIPI_SERVER Server(params (string Name, object Value)[] values)
    {
        var server = (OSIPI_SERVER)OSIPIServer.ServerMetaClass(Environment).CreateNewInstance();
        server.TrySetValue("NAME", "PI01");
        server.TrySetValue("ACTIVE", true);
        foreach (var (name, value) in values)
        {
            server.TrySetValue(name, value);
        }
        server.Save();
        return server;
    }

    public OSIPI_SERVER WebApiServer(string password = "pi-secret") =>
        Server(("URL", Url), ("LOGINNAME", "piuser"), ("PASSWORD", password), ("FORMATTING_CULTURE", "en-US"));

    public OSIPI_SERVER CloudServer() => Server(("USE_OCS", true), ("RESOURCE_URI", Url.TrimEnd('/')), ("TENANT_ID", "tenant-1"),
        ("CLIENT_ID", "client-1"), ("CLIENT_SECRET", "client-secret-1"), ("API_VERSION", "v1"), ("OCS_NAMESPACE", "plant"), ("FORMATTING_CULTURE", "en-US"));

    public OSIPI_DATAPOINT Point(OSIPI_SERVER server, string name, int type, int source = 0, string ocsId = null)
    {
        var point = (OSIPI_DATAPOINT)OSIPIDatapoint.DataPointMetaClass(Environment).CreateNewInstance();
        point.TrySetValue("NAME", name);
        point.TrySetValue("TYPE", type);
        point.TrySetValue("OSIPI_SOURCE", source);
        if (ocsId != null)
        {
            point.TrySetValue("OCS_ID", ocsId);
        }
        // This link is what ties the point to its server's service, because Start keeps only the
        // points whose Server equals the server's UID.
        point.LK_OSIPI_SERVER = server;
        point.Save();
        return point;
    }

    /// <summary>
    /// Starts the live-value server and reads every data point of the first service.
    /// </summary>
    public (DataService Service, ILiveValueInformation[] Values) ReadAll()
    {
        Module.Start();
        // Single throws unless exactly one service opened, so any test using ReadAll needs one
        // active server whose connection opens.
        var service = Module.Services.Single();
        return (service, service.DataPoints.Select(service.Read).ToArray());
    }

    public static object Attribute(ILiveValueInformation value, string key) => value.Attributes.SingleOrDefault(a => a.Key == key)?.Value;

    public void Dispose() => historian?.DisposeAsync().AsTask().Wait();
}
