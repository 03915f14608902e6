/*
 * Starts the API program as a child process with its own SQLite file in a temporary folder, and
 * gives tests an HttpClient pointed at it. The constructor picks a free loopback port, launches
 * the program and polls until it answers. Dispose kills the process and deletes the folder. xUnit
 * creates one instance for the web collection through WebCollection, so every class marked with
 * that collection shares this process and its database. TestData holds the small inputs and the
 * zip helpers.
 */
using System.Diagnostics;
using System.IO.Compression;
using System.Net;
using System.Net.Http.Json;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using Xunit;

namespace LorreVex.Setting.Tests;

/// <summary>
/// The real program started as a child process on a free loopback port, with its own SQLite file,
/// which it migrates and seeds itself.
/// </summary>
public sealed class SettingService : IDisposable
{
    private readonly Process _process;
    private readonly string _folder = Directory.CreateTempSubdirectory("setting-web").FullName;

    public HttpClient Client { get; }

    public SettingService()
    {
        // Port 0 lets the system choose a free port. The listener is stopped right away so the
        // child process can bind that port.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();

        // DOTNET_HOST_PATH, when set, names the dotnet host to run. Otherwise "dotnet" is resolved
        // from the path.
        var start = new ProcessStartInfo(Environment.GetEnvironmentVariable("DOTNET_HOST_PATH") ?? "dotnet")
        {
            WorkingDirectory = _folder,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        // The API assembly is looked for next to the test assembly. -d places the database file
        // inside the temporary folder, which Dispose removes.
        foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "LorreVex.Setting.API.dll"),
                     "--urls", $"http://127.0.0.1:{port}", "-d", Path.Combine(_folder, "setting.db") })
        {
            start.ArgumentList.Add(arg);
        }
        _process = Process.Start(start)!;
        // Output and error lines are read and discarded, so the redirected pipes keep draining and
        // never fill up.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();

        Client = new HttpClient { BaseAddress = new Uri($"http://127.0.0.1:{port}/api/v1/") };
        // Polls a read endpoint every 200 ms for up to 300 retries, roughly a minute. It stops
        // early if the process has exited. Connection errors while the program starts are
        // swallowed.
        for (var i = 0; ; i++)
        {
            try
            {
                if (Client.GetAsync("logics/Compare").GetAwaiter().GetResult().IsSuccessStatusCode) break;
            }
            catch (HttpRequestException)
            {
            }
            if (i >= 300 || _process.HasExited) throw new InvalidOperationException("The setting service did not start.");
            Thread.Sleep(200);
        }
    }

    public void Dispose()
    {
        Client.Dispose();
        // Kill(true) also ends any processes the program started.
        if (!_process.HasExited) _process.Kill(true);
        _process.Dispose();
        // An IOException from a file still in use is ignored, which leaves the folder behind.
        try { Directory.Delete(_folder, true); } catch (IOException) { }
    }

    public async Task<JsonNode> Json(HttpResponseMessage response)
    {
        Assert.Equal(HttpStatusCode.OK, response.StatusCode);
        return JsonNode.Parse(await response.Content.ReadAsStringAsync())!;
    }

    public async Task<JsonNode> Get(string url) => await Json(await Client.GetAsync(url));

    public async Task<JsonNode> Send(HttpMethod method, string url, object body)
        => await Json(await Client.SendAsync(new HttpRequestMessage(method, url) { Content = JsonContent.Create(body) }));

    /// <summary>
    /// Imports the test customize table, utility and parameter file as a zip; returns the
    /// configuration with its new validation-setting draft.
    /// </summary>
    public async Task<JsonNode> Import(string name = "cfg")
    {
        var content = new MultipartFormDataContent { { new ByteArrayContent(TestData.Zip()), "file", "customize.zip" } };
        // name and comment travel in the query string, and the zip is the single form file named
        // file.
        return await Json(await Client.PostAsync($"settings/import?name={name}&comment=c", content));
    }
}

/// <summary>
/// Binds the name "web" to one shared SettingService, started once for all classes marked with that
/// collection.
/// </summary>
[CollectionDefinition("web")]
public class WebCollection : ICollectionFixture<SettingService>
{
}

/// <summary>
/// Small inputs: two element types with two properties each.
/// </summary>
public static class TestData
{
    public const string Table =
        "element_type,property,category,value_type,mapping_filter,mapping_weight,execution_type,compare_tolerance,compare_logic\n" +
        "Face,-,,,,,compare,,\n" +
        "Face,area,Geometry,Double,1,must 2.5,compare,0.05,\n" +
        "Face,name,Attribute,String,,1,reference,,\n" +
        "Edge,-,,,,,,,\n" +
        "Edge,length,Geometry,Double,,,compare,,\"near?(source, target, tolerance)\"\n" +
        "Edge,color,Attribute,String,,,,,\n";

    /// <summary>
    /// Written with CRLF line ends; export is expected to return this text exactly.
    /// </summary>
    public const string Prm = "[GEOMDIFF]\r\nCustomizeFolder=C:\\work\\custom\r\nLevel=3\r\n";

    public const string Rb = "puts \"hello\"\n";

    public static byte[] Zip()
    {
        using var stream = new MemoryStream();
        // The archive is disposed before ToArray, so its central directory is written into the
        // stream.
        using (var zip = new ZipArchive(stream, ZipArchiveMode.Create))
        {
            foreach (var (name, text) in new[] { ("customize_table.csv", Table), ("customize_utility.rb", Rb), ("cadvalidator.prm", Prm) })
            {
                // Each entry's writer is disposed at the end of its loop pass. This flushes the
                // text before the next entry is created, since Create mode allows only one open
                // entry at a time.
                using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                writer.Write(text);
            }
        }
        return stream.ToArray();
    }

    public static Dictionary<string, string> Unzip(byte[] bytes)
    {
        using var zip = new ZipArchive(new MemoryStream(bytes));
        // Entries are keyed by full name and read as UTF-8 text.
        return zip.Entries.ToDictionary(x => x.FullName, x => new StreamReader(x.Open(), Encoding.UTF8).ReadToEnd());
    }
}
