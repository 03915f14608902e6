/*
 * Launches the Setting and Report services as child dotnet processes for the test classes in the
 * services collection, and exposes an HttpClient on the Report service. Setting starts first
 * because its URL is passed to Report through -e. Each process gets a free loopback port, and
 * Start polls it until it answers or the process exits. Output and error streams are captured per
 * process so a failed start can show them. Dispose kills every started process tree and removes
 * the work folder that holds their databases and work folders.
 */
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using Xunit;

namespace LorreVex.Report.Tests
{
    /// <summary>
    /// Starts the Setting web service and the Report web service beside it, each as its Program
    /// joins it (dotnet &lt;dll&gt;), on free loopback ports with their own file databases. The
    /// Report service reaches Setting through -e and the cadvalidator stand-in through -a.
    /// </summary>
    public sealed class ServicesFixture : IDisposable
    {
        /// <summary>
        /// Every process Start launches, with its captured output, so Dispose can kill it and a
        /// failed start can report the log.
        /// </summary>
        private readonly List<(Process Process, StringBuilder Log)> _processes = new();

        public string WorkFolder { get; } = Path.Combine(Path.GetTempPath(), "LorreVexReportTests", Path.GetRandomFileName());
        public string SettingUrl { get; }
        public HttpClient Report { get; }

        public ServicesFixture()
        {
            Directory.CreateDirectory(WorkFolder);
            SettingUrl = Start("002_LorreVexSetting", "LorreVex.Setting.API", "-d", Path.Combine(WorkFolder, "setting.db"));
            // Report is given SettingUrl, so it can only start after Setting answers.
            Report = Client(StartReport("-e", SettingUrl, "-a", Path.Combine(Root, "stubs", "cadvalidator")));
        }

        public static string Root
        {
            get
            {
                // Walks up from the test binaries until a folder holding LorreVex.slnx is found;
                // that folder is taken as the repository root for the service dlls and stubs.
                var dir = new DirectoryInfo(AppContext.BaseDirectory);
                while (!File.Exists(Path.Combine(dir.FullName, "LorreVex.slnx")))
                {
                    dir = dir.Parent;
                }
                return dir.FullName;
            }
        }

        public const string Api = "/api/v1/report/";

        public static async Task<HttpResponseMessage> Upload(HttpClient client, string path, byte[] content, string fileName)
        {
            // Sends the bytes as a single multipart part named file, with the given file name.
            using var form = new MultipartFormDataContent();
            form.Add(new ByteArrayContent(content), "file", fileName);
            return await client.PostAsync(path, form);
        }

        /// <summary>
        /// GET on the Report service, which must answer 200 with JSON.
        /// </summary>
        public async Task<JsonElement> Get(string path)
        {
            var response = await Report.GetAsync(Api + path);
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.OK, $"{path}: {response.StatusCode} {body}");
            return JsonDocument.Parse(body).RootElement;
        }

        /// <summary>
        /// Redirects are not followed, so a redirect answer can be asserted directly; the timeout
        /// is two minutes instead of the HttpClient default of 100 seconds.
        /// </summary>
        public static HttpClient Client(string baseUrl) =>
            new HttpClient(new HttpClientHandler { AllowAutoRedirect = false }) { BaseAddress = new Uri(baseUrl), Timeout = TimeSpan.FromMinutes(2) };

        /// <summary>
        /// A Report service with its own database and work folder, given extra options.
        /// </summary>
        public string StartReport(params string[] options)
        {
            // A random name keeps each Report instance's database and cvWorkFolder apart inside
            // WorkFolder; the caller's options are appended after these.
            var name = Path.GetRandomFileName();
            return Start("001_LorreVexReport", "LorreVex.Report.API",
                new[] { "-d", Path.Combine(WorkFolder, name + ".db"), "--cvWorkFolder", Path.Combine(WorkFolder, name) }.Concat(options).ToArray());
        }

        private string Start(string service, string assembly, params string[] options)
        {
            // The tests run from tests/LorreVex.Report.Tests/bin/<Configuration>/<tfm>.
            var tfm = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
            var dll = Path.Combine(Root, service, "src", "API", "bin", tfm.Parent.Name, tfm.Name, assembly + ".dll");
            var url = $"http://127.0.0.1:{FreePort()}";
            var psi = new ProcessStartInfo("dotnet") { WorkingDirectory = WorkFolder, RedirectStandardOutput = true, RedirectStandardError = true };
            psi.ArgumentList.Add(dll);
            psi.ArgumentList.Add("--urls");
            psi.ArgumentList.Add(url);
            foreach (var option in options)
            {
                psi.ArgumentList.Add(option);
            }
            var log = new StringBuilder();
            var process = Process.Start(psi);
            // The two events can be raised on different threads, so appends to the shared builder
            // are locked.
            process.OutputDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
            process.ErrorDataReceived += (_, e) => { lock (log) log.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            _processes.Add((process, log));

            using var client = Client(url);
            // Up to 300 tries 200 ms apart, about a minute; any HTTP answer, whatever its status,
            // means the server is listening, as only a connection failure is caught.
            for (var i = 0; i < 300; i++)
            {
                try
                {
                    client.GetAsync("/").GetAwaiter().GetResult();
                    return url;
                }
                catch (HttpRequestException)
                {
                    // An exited process will never answer, so the loop stops early and the
                    // exception below carries its log.
                    if (process.HasExited)
                    {
                        break;
                    }
                    Thread.Sleep(200);
                }
            }
            throw new InvalidOperationException($"{assembly} did not start:\n{log}");
        }

        private static int FreePort()
        {
            // Binding port 0 lets the system pick a free port; stopping the listener releases it
            // so the service can bind it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            foreach (var (process, _) in _processes)
            {
                if (!process.HasExited)
                {
                    // The whole tree is killed so nothing started under dotnet keeps running or
                    // keeps files open in WorkFolder.
                    process.Kill(entireProcessTree: true);
                    process.WaitForExit();
                }
                process.Dispose();
            }
            try
            {
                // An IOException from the delete is swallowed, so cleanup does not fail the test
                // run.
                Directory.Delete(WorkFolder, true);
            }
            catch (IOException)
            {
            }
        }
    }

    /// <summary>
    /// Test classes marked [Collection("services")] share one ServicesFixture, created before the
    /// first of them runs and disposed after the last.
    /// </summary>
    [CollectionDefinition("services")]
    public class ServicesCollection : ICollectionFixture<ServicesFixture>
    {
    }
}
