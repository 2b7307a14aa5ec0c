// Stand-in for the process historian's web API and its cloud service: serves the routes the
// module's two clients call, from a JSON data file. Every answer comes from that file and the
// request; nothing in it is fixed here.
using System.Collections.Concurrent;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Historian;

public static class HistorianServer
{
    /// <summary>
    /// Arguments: the data file and the port to listen on at 127.0.0.1.
    /// </summary>
    public static void Main(string[] args)
    {
        var app = Start(JsonNode.Parse(File.ReadAllText(args[0]))!.AsObject(), int.Parse(args[1]));
        Console.WriteLine($"Historian stand-in listening on {app.Urls.First()}");
        app.WaitForShutdown();
    }

    /// <summary>
    /// Starts the server on 127.0.0.1; port 0 takes a free port, which app.Urls then names.
    /// </summary>
    public static WebApplication Start(JsonObject data, int port)
    {
        var builder = WebApplication.CreateSlimBuilder();
        builder.Logging.ClearProviders();
        var app = builder.Build();
        app.Urls.Add($"http://127.0.0.1:{port}");
        var tokens = new ConcurrentDictionary<string, (string Tenant, DateTime Expires)>();
        var servers = Objects(data, "Dataservers");

        // Web API: where the data lists users or keys, a Basic login or a keyid header is asked for.
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value!;
            context.Items["LinkBase"] = (string?)data["LinkBase"];
            if (path.StartsWith("/identity/") || path.StartsWith("/api/") || WebApiAuthorized(data, context.Request))
            {
                await next();
                return;
            }
            context.Response.StatusCode = 401;
            context.Response.Headers.WWWAuthenticate = $"Basic realm=\"{context.Request.Host}\"";
        });

        app.MapGet("/dataservers", (HttpRequest r, string? name, string? id) =>
            name != null ? Answer(Find(servers, "Name", name), s => ServerAnswer(r, s))
            : id != null ? Answer(Find(servers, "WebId", id), s => ServerAnswer(r, s))
            : Json(new JsonObject { ["Links"] = new JsonObject(), ["Items"] = new JsonArray(servers.Select(s => ServerAnswer(r, s)).ToArray()) }));
        app.MapGet("/dataservers/{webId}", (HttpRequest r, string webId) => Answer(Find(servers, "WebId", webId), s => ServerAnswer(r, s)));
        // No startIndex or maxCount is read, so every matching point comes back in one list; PI
        // Web API starts at startIndex and returns at most maxCount points, 1000 when it is not
        // given.
        app.MapGet("/dataservers/{webId}/points", (HttpRequest r, string webId, string? namefilter) =>
            Answer(Find(servers, "WebId", webId), s =>
            {
                var pattern = new Regex("^" + Regex.Escape(namefilter ?? "*").Replace("\\*", ".*").Replace("\\?", ".") + "$", RegexOptions.IgnoreCase);
                var points = Objects(s, "Points").Where(p => pattern.IsMatch((string)p["Name"]!));
                return new JsonObject { ["Items"] = new JsonArray(points.Select(p => PointAnswer(r, s, p)).ToArray()) };
            }));
        app.MapGet("/points", (HttpRequest r, string path) =>
        {
            var (server, name) = SplitPath(servers, path);
            return Answer(server == null ? null : Find(Objects(server, "Points"), "Name", name), p => PointAnswer(r, server!, p));
        });
        app.MapGet("/attributes", (HttpRequest r, string path) =>
        {
            var (server, name) = SplitPath(servers, path);
            return Answer(server == null ? null : Find(Objects(server, "Attributes"), "Path", name), a =>
                With(a, "Links", new JsonObject { ["Value"] = Base(r) + $"streams/{a["WebId"]}/value" }, "Path", "Value"));
        });
        app.MapGet("/streams/{webId}/value", (string webId) =>
        {
            var point = Find(servers.SelectMany(s => Objects(s, "Points")), "WebId", webId);
            return Answer(point != null ? Objects(point, "Recorded").LastOrDefault() : Find(servers.SelectMany(s => Objects(s, "Attributes")), "WebId", webId)?["Value"], v => v);
        });
        // Plot and recorded give the same raw values here and read no endTime; PI Web API reduces
        // plot data to a few points per interval, and without startTime its recorded data covers
        // only the last day, up to endTime.
        foreach (var kind in new[] { "plot", "recorded" })
        {
            // Values at or after startTime; all values without one.
            app.MapGet($"/streams/{{webId}}/{kind}", (string webId, DateTimeOffset? startTime) =>
                Answer(Find(servers.SelectMany(s => Objects(s, "Points")), "WebId", webId), p => new JsonObject
                {
                    ["Items"] = new JsonArray(Objects(p, "Recorded").Where(v => startTime == null || DateTimeOffset.Parse((string)v["Timestamp"]!) >= startTime).Select(v => v.DeepClone()).ToArray()),
                    ["UnitsAbbreviation"] = p["EngineeringUnits"]?.DeepClone()
                }));
        }

        // Cloud service: OpenID discovery, client-credentials sign-in, streams behind a bearer token.
        app.MapGet("/identity/.well-known/openid-configuration", (HttpRequest r) =>
            Json(new JsonObject { ["token_endpoint"] = $"{r.Scheme}://{r.Host}/identity/connect/token" }));
        app.MapPost("/identity/connect/token", async (HttpRequest r) =>
        {
            var form = await r.ReadFormAsync();
            var tenant = Objects(data, "Tenants").FirstOrDefault(t => Objects(t, "Clients").Any(c =>
                (string?)c["Id"] == form["client_id"] && (string?)c["Secret"] == form["client_secret"]));
            if (form["grant_type"] != "client_credentials" || tenant == null)
            {
                return Results.Json(new { error = "invalid_client" }, statusCode: 400);
            }
            var lifetime = (double?)data["TokenLifetimeSeconds"] ?? 3600;
            var token = Guid.NewGuid().ToString("N");
            tokens[token] = ((string)tenant["Id"]!, DateTime.UtcNow.AddSeconds(lifetime));
            return Json(new JsonObject { ["access_token"] = token, ["token_type"] = "Bearer", ["expires_in"] = lifetime });
        });
        var streams = "/api/{version}/Tenants/{tenant}/Namespaces/{ns}/Streams";
        // No query, skip or count argument is read, so every stream of the namespace comes back at
        // once; the cloud service filters by query and pages the list with skip and count.
        app.MapGet(streams, (HttpRequest r, string tenant, string ns) =>
            Stream(r, tenant, ns, null, list => new JsonArray(list.Select(s => With(s, null, null, "MetaData", "Values")).ToArray())));
        app.MapGet(streams + "/{id}/Data/Last", (HttpRequest r, string tenant, string ns, string id) =>
            Stream(r, tenant, ns, id, list => Objects(list.Single(), "Values").LastOrDefault()));
        app.MapGet(streams + "/{id}/MetaData", (HttpRequest r, string tenant, string ns, string id) =>
            Stream(r, tenant, ns, id, list => list.Single()["MetaData"]));

        IResult Stream(HttpRequest r, string tenant, string ns, string? id, Func<List<JsonObject>, JsonNode?> answer)
        {
            var bearer = r.Headers.Authorization.ToString().Split(' ');
            if (bearer.Length != 2 || !tokens.TryGetValue(bearer[1], out var issued) || issued.Expires < DateTime.UtcNow
                || !string.Equals(issued.Tenant, tenant, StringComparison.OrdinalIgnoreCase))
            {
                return Results.StatusCode(401);
            }
            var space = Find(Objects(Find(Objects(data, "Tenants"), "Id", tenant), "Namespaces"), "Id", ns);
            var list = Objects(space, "Streams").Where(s => id == null || string.Equals((string?)s["Id"], id, StringComparison.OrdinalIgnoreCase)).ToList();
            return space == null || (id != null && list.Count == 0) ? Results.NotFound() : Answer(answer(list), v => v);
        }

        app.Start();
        return app;
    }

    private static bool WebApiAuthorized(JsonObject data, HttpRequest request)
    {
        var users = Objects(data, "Users").ToList();
        var keys = data["Keys"]?.AsArray().Select(k => (string?)k).ToList() ?? new List<string?>();
        if (users.Count == 0 && keys.Count == 0)
        {
            return true;
        }
        if (request.Headers.TryGetValue("keyid", out var key) && keys.Contains(key.ToString()))
        {
            return true;
        }
        var authorization = request.Headers.Authorization.ToString();
        if (!authorization.StartsWith("Basic "))
        {
            return false;
        }
        var login = Encoding.UTF8.GetString(Convert.FromBase64String(authorization.Substring(6))).Split(':', 2);
        return login.Length == 2 && users.Any(u => (string?)u["Name"] == login[0] && (string?)u["Password"] == login[1]);
    }

    /// <summary>
    /// Links start with the data's LinkBase where it sets one, else with this server's address.
    /// </summary>
    private static string Base(HttpRequest request) =>
        request.HttpContext.Items["LinkBase"] as string ?? $"{request.Scheme}://{request.Host}/";

    private static JsonObject ServerAnswer(HttpRequest r, JsonObject server)
    {
        var self = Base(r) + $"dataservers/{server["WebId"]}";
        return With(server, "Links", new JsonObject { ["Self"] = self, ["Points"] = self + "/points" }, "Points", "Attributes");
    }

    private static JsonObject PointAnswer(HttpRequest r, JsonObject server, JsonObject point)
    {
        var links = Base(r);
        var self = links + $"points/{point["WebId"]}";
        var stream = links + $"streams/{point["WebId"]}/";
        return With(point, "Links", new JsonObject
        {
            ["Self"] = self,
            ["DataServer"] = links + $"dataservers/{server["WebId"]}",
            ["Attributes"] = self + "/attributes",
            ["Value"] = stream + "value",
            ["EndValue"] = stream + "end",
            ["InterpolatedData"] = stream + "interpolated",
            ["PlotData"] = stream + "plot",
            ["RecordedData"] = stream + "recorded",
            ["SummaryData"] = stream + "summary"
        }, "Recorded");
    }

    /// <summary>
    /// "\\server\name": the server entry and the rest of the path.
    /// </summary>
    private static (JsonObject? Server, string Name) SplitPath(List<JsonObject> servers, string path)
    {
        var parts = path.TrimStart('\\').Split('\\', 2);
        return parts.Length == 2 ? (Find(servers, "Name", parts[0]), parts[1]) : (null, path);
    }

    private static List<JsonObject> Objects(JsonNode? node, string name) =>
        node?[name]?.AsArray().Select(n => n!.AsObject()).ToList() ?? new List<JsonObject>();

    private static JsonObject? Find(IEnumerable<JsonObject> items, string key, string value) =>
        items.FirstOrDefault(i => string.Equals((string?)i[key], value, StringComparison.OrdinalIgnoreCase));

    /// <summary>
    /// A copy of the entry without the named members, with one member added.
    /// </summary>
    private static JsonObject With(JsonObject item, string? name, JsonNode? value, params string[] without)
    {
        var copy = item.DeepClone().AsObject();
        foreach (var member in without)
        {
            copy.Remove(member);
        }
        if (name != null)
        {
            copy[name] = value;
        }
        return copy;
    }

    private static IResult Answer<T>(T? found, Func<T, JsonNode?> answer) where T : JsonNode =>
        found == null ? Results.NotFound() : Json(answer(found));

    private static IResult Json(JsonNode? node) => Results.Content(node?.ToJsonString() ?? "", "application/json");
}
