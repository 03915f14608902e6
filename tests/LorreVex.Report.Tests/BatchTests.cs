/*
 * Runs the batch entry point Program.Main in-process on the configurator test file and checks the
 * nine cache files it writes. Each cache file is a .js file holding an assignment prefix followed
 * by JSON, which ReadCache strips before parsing. Every test works in its own random temp folder
 * and deletes it at the end. The tests also cover a brep attribute difference changing a component
 * pair's result, and the exit code for a missing input file.
 */
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Text.Json.Nodes;
using LorreVex.Report.API;
using Xunit;

namespace LorreVex.Report.Tests
{
    /// <summary>
    /// The batch as Program joins it: -i configurator file, -o output folder, in-memory database.
    /// </summary>
    public class BatchTests
    {
        /// <summary>
        /// Each call gives a fresh randomly named folder under a shared temp parent, so tests don't
        /// write into each other's output.
        /// </summary>
        private static string NewFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "LorreVexReportTests", Path.GetRandomFileName());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// Fails the test if the file does not begin with the expected assignment prefix, then
        /// parses only the text after the prefix as JSON.
        /// </summary>
        private static JsonElement ReadCache(string dir, string name, string prefix)
        {
            var text = File.ReadAllText(Path.Combine(dir, name + ".js"));
            Assert.StartsWith(prefix, text);
            return JsonDocument.Parse(text.Substring(prefix.Length)).RootElement;
        }

        [Fact]
        public void Batch_writes_the_nine_cache_files_with_the_input_data()
        {
            var dir = NewFolder();
            var output = Path.Combine(dir, "cache");

            Assert.Equal(0, Program.Main(new[] { "-i", TestData.ConfiguratorPath, "-o", output }));

            // Nine files: component, element and instance summaries, compare and instance compare
            // results, geometry, brep attribute and integrated results, and information.
            Assert.Equal(9, Directory.GetFiles(output).Length);
            // Keys join the two enfids with a slash, so a component found on one side only keys as
            // "c3/" or "/d4".
            var components = ReadCache(output, "componentSummaries", "CV_COMPONENT_SUMMARIES_CACHE=").EnumerateArray()
                .ToDictionary(x => $"{x.GetProperty("firstComponentEnfId")}/{x.GetProperty("secondComponentEnfId")}", x => x.GetProperty("result").GetString());
            Assert.Equal(new Dictionary<string, string> { ["c0/d0"] = "same", ["c1/d1"] = "diff", ["c3/"] = "source_only", ["/d4"] = "target_only" }, components);
            var elements = ReadCache(output, "elementSummaries", "CV_ELEMENT_SUMMARIES_CACHE=").EnumerateArray()
                .Select(x => $"{x.GetProperty("firstElementEnfId")}/{x.GetProperty("secondElementEnfId")}={x.GetProperty("result")}").OrderBy(x => x);
            Assert.Equal(new[] { "/f4=target_only", "e1/f1=diff", "e2/=source_only", "e3/=source_only", "ec1/fc1=diff" }, elements);
            var compare = ReadCache(output, "compareResults", "CV_COMPARE_RESULTS_CACHE=").EnumerateArray()
                .Single(x => x.GetProperty("propertyKey").GetString() == "mass");
            Assert.Equal(("1.5", "1.6", "diff"), (compare.GetProperty("firstValue").GetString(), compare.GetProperty("secondValue").GetString(), compare.GetProperty("result").GetString()));
            Assert.Equal(3, ReadCache(output, "instanceSummaries", "CV_INSTANCE_SUMMARIES_CACHE=").GetArrayLength());
            Assert.Equal(new[] { "0 0 0=same", "0 0 1=diff" }, ReadCache(output, "instanceCompareResults", "CV_INSTANCE_COMPARE_RESULTS_CACHE=").EnumerateArray()
                .Select(x => $"{x.GetProperty("secondValue")}={x.GetProperty("result")}").OrderBy(x => x));
            Assert.Equal(7, ReadCache(output, "geomDiffResults", "CV_GEOM_DIFF_RESULTS_CACHE=")[0].GetProperty("geomDiffId").GetInt64());
            Assert.Equal("blue", ReadCache(output, "brepAttrResults", "CV_BREP_ATTR_RESULTS_CACHE=")[0].GetProperty("secondProperty").GetProperty("values")[0].GetString());
            // 14 is the sum of the per-kind counts the web job tests expect for the same file: 4
            // components, 5 elements, 3 instances, 1 geometry and 1 brep attribute result.
            Assert.Equal(14, ReadCache(output, "integratedResults", "CV_INTEGRATED_RESULTS_CACHE=").GetArrayLength());
            var information = ReadCache(output, "information", "CV_INFORMATION_CACHE=");
            Assert.Equal("new.prt", information.GetProperty("secondCadModel").GetProperty("cadFile").GetString());
            Assert.Equal("0.01", information.GetProperty("executionProperties")[0].GetProperty("value").GetString());
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Batch_judges_a_pair_without_element_results_by_its_brep_attributes()
        {
            var dir = NewFolder();
            // Adds a source-only brep attribute result to pair c0/d0, which the unchanged file
            // reports as same, and writes the edited copy into the test folder as the batch input.
            var input = JsonNode.Parse(File.ReadAllText(TestData.ConfiguratorPath));
            // A result found in the first model only has no second property.
            input["brepAttrResults"].AsArray().Add(JsonNode.Parse(
                "{ \"componentPairFirstEnfid\": \"c0\", \"brepAttrType\": \"color\", \"propertyKey\": \"rgb\", \"valueType\": \"string\", \"result\": \"source_only\", \"firstProperty\": { \"values\": [\"red\"] } }"));
            File.WriteAllText(Path.Combine(dir, "configurator.json"), input.ToJsonString());
            var output = Path.Combine(dir, "cache");

            Assert.Equal(0, Program.Main(new[] { "-i", Path.Combine(dir, "configurator.json"), "-o", output }));

            var components = ReadCache(output, "componentSummaries", "CV_COMPONENT_SUMMARIES_CACHE=").EnumerateArray()
                .ToDictionary(x => $"{x.GetProperty("firstComponentEnfId")}/{x.GetProperty("secondComponentEnfId")}", x => x.GetProperty("result").GetString());
            // c0/d0 has no element results, so the added brep attribute difference alone turns its
            // result from same to diff.
            Assert.Equal("diff", components["c0/d0"]);
            Directory.Delete(dir, true);
        }

        [Fact]
        public void Batch_returns_1_for_a_missing_input_file()
        {
            var dir = NewFolder();

            // Exit code 1 for a missing input, and the next assertion checks that the output
            // folder was not created at all.
            Assert.Equal(1, Program.Main(new[] { "-i", Path.Combine(dir, "missing.json"), "-o", Path.Combine(dir, "cache") }));
            Assert.False(Directory.Exists(Path.Combine(dir, "cache")));
            Directory.Delete(dir, true);
        }
    }
}
