// Does the host's part for the plug-in: loads it with MEF, initializes it, installs its schema,
// creates server and data-point records from the input file and prints each data point's value.
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition.Hosting;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using UBIK.Injection;
using UBIK.Interface.Module.OSIPI;
using UBIK.Interface.Module.OSIPI.OCS;
using UBIK.Kernel;
using UBIK.Kernel.DataModel.ConfigurationSchema;
using UBIK.LiveValues;
using UBIK.Runtime;

public static class Program
{
    public static int Main(string[] args)
    {
        // Exactly one argument, the records file, is accepted; any other count prints the usage
        // line and exits with code 2.
        if (args.Length != 1)
        {
            Console.Error.WriteLine("usage: Example <records.json>");
            return 2;
        }

        // The catalog scans only the assembly that holds OSIPILiveValueModule, so exports from any
        // other assembly are never found.
        var container = new CompositionContainer(new AssemblyCatalog(typeof(OSIPILiveValueModule).Assembly));
        var plugins = container.GetExports<IUbikPlugin, IDictionary<string, object>>().ToList();
        foreach (var plugin in plugins)
        {
            // Metadata is indexed directly, so an export without a Name entry throws
            // KeyNotFoundException.
            Console.WriteLine($"plug-in: {plugin.Metadata["Name"]}");
        }
        // Reading Value creates each export; Single throws unless exactly one of them is an
        // OSIPILiveValueModule.
        var module = (IUbikModule)plugins.Select(p => p.Value).OfType<OSIPILiveValueModule>().Single();

        var environment = new UBIKEnvironment();
        module.Initialize(environment);
        // The schema is installed after Initialize and before any record below is created from it.
        module.SystemDefinitionsProvider.Install(environment);

        using var input = JsonDocument.Parse(File.ReadAllText(args[0]));
        // GetProperty throws when the root has no Servers member, while DataPoints below is
        // optional.
        foreach (var serverEntry in input.RootElement.GetProperty("Servers").EnumerateArray())
        {
            var server = (OSIPI_SERVER)OSIPIServer.ServerMetaClass(environment).CreateNewInstance();
            SetValues(server, serverEntry);
            // The server is saved before its points, which then link to it, and before the OCS
            // update, which is given its UID.
            server.Save();
            if (serverEntry.TryGetProperty("DataPoints", out var points))
            {
                foreach (var pointEntry in points.EnumerateArray())
                {
                    var point = (OSIPI_DATAPOINT)OSIPIDatapoint.DataPointMetaClass(environment).CreateNewInstance();
                    SetValues(point, pointEntry);
                    point.LK_OSIPI_SERVER = server;
                    point.Save();
                }
            }
            // The OCS update runs only when USE_OCS reads back as the boolean true, as a JSON true
            // stores it.
            if (server.TryGetValue("USE_OCS", out bool useOcs) && useOcs)
            {
                OcsDatapointCreator.UpdateDataPointsWithOcsMetaData(environment, server.UID);
            }
        }

        // The same module object is cast to LiveValueServer; the cast throws if the module is not
        // one.
        var liveValueServer = (LiveValueServer)module;
        liveValueServer.Start();
        foreach (var service in liveValueServer.Services)
        {
            foreach (var dataPoint in service.DataPoints)
            {
                var value = service.Read(dataPoint);
                // A null value prints the service's LastError, or "see log" when that is null too;
                // otherwise the value and its read time in yyyy-MM-dd HH:mm:ss, with the invariant
                // culture keeping 12.5 from printing as 12,5.
                var text = value.Value == null
                    ? $"no value ({service.LastError ?? "see log"})"
                    : $"{Convert.ToString(value.Value, CultureInfo.InvariantCulture)} at {value.ReadTimeStamp:yyyy-MM-dd HH:mm:ss}";
                var attributes = string.Join(" ", value.Attributes.Select(a => $"{a.Key}={Convert.ToString(a.Value, CultureInfo.InvariantCulture)}"));
                Console.WriteLine($"{service.Server.Name} | {dataPoint.Name} | {text} | {attributes}");
            }
        }
        // Terminate runs only after every service's data points have been read.
        module.Terminate();
        return 0;
    }

    /// <summary>
    /// Stores each member of the entry but DataPoints by name: strings, booleans and integers.
    /// </summary>
    private static void SetValues(RelationalObject record, JsonElement entry)
    {
        foreach (var member in entry.EnumerateObject())
        {
            // Arrays, objects and null match no case and are not stored, which is how DataPoints
            // stays out.
            switch (member.Value.ValueKind)
            {
                case JsonValueKind.String: record.TrySetValue(member.Name, member.Value.GetString()); break;
                case JsonValueKind.True:
                case JsonValueKind.False: record.TrySetValue(member.Name, member.Value.GetBoolean()); break;
                // GetInt32 throws FormatException for a number with a fraction or outside the
                // Int32 range, such as 1.5 or 3000000000.
                case JsonValueKind.Number: record.TrySetValue(member.Name, member.Value.GetInt32()); break;
            }
        }
    }
}
