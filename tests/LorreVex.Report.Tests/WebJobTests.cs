/*
 * Exercises each Report web job over HTTP against the shared services, each test importing the
 * configurator test file afresh and reading results by the returned id. Text and Rows turn JSON
 * arrays into sorted pipe-joined strings, so expected results are plain string arrays whatever
 * order the service returns, with a missing or null member as an empty field. PairIds looks up the
 * database ids of the c1/d1 component pair and the e1/f1 element pair, which the detail endpoints
 * take as query values.
 */
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using Xunit;

namespace LorreVex.Report.Tests
{
    /// <summary>
    /// One test per web job of the Report service, through the running services.
    /// </summary>
    [Collection("services")]
    public class WebJobTests
    {
        private const string Api = ServicesFixture.Api;
        private readonly ServicesFixture _services;
        private HttpClient Report => _services.Report;

        public WebJobTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// Uploads the raw configurator test file and reads the answered body as the new
        /// configurator file id; any status but 200 fails the test.
        /// </summary>
        private async Task<Guid> ImportConfiguratorFile()
        {
            var response = await ServicesFixture.Upload(Report, Api + "configuratorFiles/import?name=n&comment=c", File.ReadAllBytes(TestData.ConfiguratorPath), "configurator.json");
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonSerializer.Deserialize<Guid>(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// A missing or null member reads as "" (the export leaves nulls out).
        /// </summary>
        private static string Text(JsonElement x, string name) =>
            !x.TryGetProperty(name, out var value) || value.ValueKind == JsonValueKind.Null ? "" : value.ValueKind == JsonValueKind.Array ? JsonSerializer.Serialize(value) : value.ToString();

        /// <summary>
        /// Each element becomes its named members joined by "|", and the rows are sorted ordinally;
        /// a summary with first enfid c3, no second and result source_only gives "c3||source_only".
        /// </summary>
        private static string[] Rows(JsonElement array, params string[] names) =>
            array.EnumerateArray().Select(x => string.Join("|", names.Select(n => Text(x, n)))).OrderBy(x => x, StringComparer.Ordinal).ToArray();

        /// <summary>
        /// The ids of the paired components c1/d1 and of the paired elements e1/f1.
        /// </summary>
        private async Task<(string C1, string D1, string E1, string F1)> PairIds(Guid id)
        {
            // Single also checks that c1 and e1 each appear in exactly one summary row.
            var component = (await _services.Get($"componentSummaries/{id}")).EnumerateArray().Single(x => Text(x, "firstComponentEnfId") == "c1");
            var element = (await _services.Get($"elementSummaries/{id}")).EnumerateArray().Single(x => Text(x, "firstElementEnfId") == "e1");
            // Returns the database ids, not the enfids, since the id-based endpoints below take
            // those.
            return (Text(component, "firstComponentId"), Text(component, "secondComponentId"), Text(element, "firstElementId"), Text(element, "secondElementId"));
        }

        [Fact]
        public async Task Configurator_file_export_gives_back_the_imported_data()
        {
            var id = await ImportConfiguratorFile();

            // The export is compared with the input member by member below, sorting each array
            // first, so the test does not depend on the export keeping the input order.
            var exported = await _services.Get($"configuratorFiles/export?configuratorFileId={id}");

            var input = JsonDocument.Parse(File.ReadAllText(TestData.ConfiguratorPath)).RootElement;
            foreach (var model in new[] { "firstModel", "secondModel" })
            {
                // boundingBox arrays go through Text as serialized JSON, so their values must
                // match in order.
                Assert.Equal(Rows(input.GetProperty(model).GetProperty("components"), "enfid", "componentType", "name", "boundingBox"),
                    Rows(exported.GetProperty(model).GetProperty("components"), "enfid", "componentType", "name", "boundingBox"));
                Assert.Equal(Rows(input.GetProperty(model).GetProperty("elements"), "enfid", "ownerComponent", "type", "referencePlane"),
                    Rows(exported.GetProperty(model).GetProperty("elements"), "enfid", "ownerComponent", "type", "referencePlane"));
                Assert.Equal(input.GetProperty(model).GetProperty("model").GetProperty("cadFile").GetString(), exported.GetProperty(model).GetProperty("model").GetProperty("cadFile").GetString());
            }
            // propertyResults are compared as serialized JSON, so the order inside each array
            // counts.
            Assert.Equal(Rows(input.GetProperty("elementPairs"), "firstElementEnfid", "secondElementEnfid", "propertyResults"),
                Rows(exported.GetProperty("elementPairs"), "firstElementEnfid", "secondElementEnfid", "propertyResults"));
            Assert.Equal(Rows(input.GetProperty("instancePairs"), "firstInstanceAliasIndex", "secondInstanceAliasIndex"),
                Rows(exported.GetProperty("instancePairs"), "firstInstanceAliasIndex", "secondInstanceAliasIndex"));
            Assert.Equal("tri:0,1,2", exported.GetProperty("geomDiffResults")[0].GetProperty("commonProperty").GetProperty("polygonInfo").GetString());
            Assert.Equal("blue", exported.GetProperty("brepAttrResults")[0].GetProperty("secondProperty").GetProperty("values")[0].GetString());
            Assert.Equal("strict", exported.GetProperty("validationSettings")[0].GetProperty("value").GetString());
        }

        [Fact]
        public async Task Configurator_file_import_refuses_a_newer_version_or_an_unknown_component_type()
        {
            var text = File.ReadAllText(TestData.ConfiguratorPath);
            // The first edit raises the version above 1.4.0, the second puts in a componentType of
            // sheet; each is applied alone to the original text.
            foreach (var (from, to) in new[] { ("\"version\": \"1.4.0\"", "\"version\": \"1.5.0\""), ("\"componentType\": \"part\"", "\"componentType\": \"sheet\"") })
            {
                // Makes a missing target fail here with a clear message, rather than as an
                // unexpected 200 from an unchanged upload.
                Assert.Contains(from, text);
                var response = await ServicesFixture.Upload(Report, Api + "configuratorFiles/import", Encoding.UTF8.GetBytes(text.Replace(from, to)), "configurator.json");
                Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
            }
        }

        [Fact]
        public async Task Configurator_file_import_then_summaries_count_the_files_results()
        {
            var id = await ImportConfiguratorFile();

            // A one-sided pair leaves the other enfid empty, as in "c3||source_only".
            Assert.Equal(new[] { "c0|d0|same", "c1|d1|diff", "c3||source_only", "|d4|target_only" },
                Rows(await _services.Get($"componentSummaries/{id}"), "firstComponentEnfId", "secondComponentEnfId", "result"));
            // Columns after the element type are the same, diff, source-only and target-only
            // counts.
            Assert.Equal(new[] { "Component|0|1|0|0", "Face|0|1|1|0" },
                Rows(await _services.Get($"elementTypeSummaries/{id}"), "elementType", "same", "diff", "sourceOnly", "targetOnly"));
            Assert.Equal(new[] { "Component|physical|0|1", "Face|attribute|1|0", "Face|geometry|0|1" },
                Rows(await _services.Get($"categorySummaries/{id}"), "elementType", "category", "same", "diff"));
            var geomDiff = (await _services.Get($"geomDiffComponentSummaries/{id}")).EnumerateArray().Single();
            Assert.Equal("Bracket", Text(geomDiff, "secondComponentName"));
            Assert.Equal(new[] { "i0|j0|same", "i1|j1|diff", "|j2|target_only" },
                Rows(await _services.Get($"instanceSummaries/{id}"), "firstInstanceEnfId", "secondInstanceEnfId", "result"));
            // Groups integrated results by resultType; the counts add up to 14, the count the
            // batch writes for the same file.
            var integrated = (await _services.Get($"integratedResults/{id}")).EnumerateArray().GroupBy(x => Text(x, "resultType")).ToDictionary(x => x.Key, x => x.Count());
            Assert.Equal(new Dictionary<string, int> { ["Component"] = 4, ["Element"] = 5, ["Instance"] = 3, ["GeomDiff"] = 1, ["BrepAttr"] = 1 }, integrated);
        }

        [Fact]
        public async Task Component_mapping_gives_the_component_elements_properties()
        {
            var id = await ImportConfiguratorFile();
            var (c1, d1, _, _) = await PairIds(id);

            Assert.Equal(new[] { "mass|1.5|1.6" },
                Rows(await _services.Get($"componentMappingResults/{id}?firstComponentId={c1}&secondComponentId={d1}"), "propertyKey", "firstValue", "secondValue"));
            Assert.Equal(new[] { "mass|1.6 kg|physical" },
                Rows(await _services.Get($"componentMappingProperties/{d1}"), "propertyKey", "displayValue", "category"));
            // Giving only the first component id is refused with 400.
            var oneId = await Report.GetAsync(Api + $"componentMappingResults/{id}?firstComponentId={c1}");
            Assert.Equal(HttpStatusCode.BadRequest, oneId.StatusCode);
        }

        [Fact]
        public async Task Element_results_give_the_pairs_values_and_results()
        {
            var id = await ImportConfiguratorFile();
            var (c1, d1, e1, f1) = await PairIds(id);

            // Filtered by the c1/d1 pair and Face, the element summaries hold only e1/f1 and the
            // source-only e2.
            Assert.Equal(new[] { "e1|f1|diff", "e2||source_only" },
                Rows(await _services.Get($"elementSummaries/{id}?firstComponentId={c1}&secondComponentId={d1}&elementType=Face"), "firstElementEnfId", "secondElementEnfId", "result"));
            // Mapping results give raw values, while compare results add units in their display
            // values.
            Assert.Equal(new[] { "area|10|12", "color|red|red" },
                Rows(await _services.Get($"elementMappingResults/{id}?firstElementId={e1}&secondElementId={f1}"), "propertyKey", "firstValue", "secondValue"));
            Assert.Equal(new[] { "area|10 mm2|12 mm2|diff", "color|red|red|same" },
                Rows(await _services.Get($"compareResults/{id}?firstElementId={e1}&secondElementId={f1}"), "propertyKey", "firstDisplayValue", "secondDisplayValue", "result"));
            // elements/{c1} lists the component itself as a Component row beside its faces.
            Assert.Equal(new[] { "Component|Bracket", "Face|Face1", "Face|Face2" },
                Rows(await _services.Get($"elements/{c1}"), "elementType", "name"));
            Assert.Equal(new[] { "area|12|double", "color|red|string" },
                Rows(await _services.Get($"properties/{f1}"), "propertyKey", "value", "valueType"));
            // The element summary filter likewise answers 400 when the second component id is left
            // out.
            var oneId = await Report.GetAsync(Api + $"elementSummaries/{id}?firstComponentId={c1}");
            Assert.Equal(HttpStatusCode.BadRequest, oneId.StatusCode);
        }

        [Fact]
        public async Task Geometry_results_give_the_differences_of_both_sides()
        {
            var id = await ImportConfiguratorFile();
            var (c1, d1, _, _) = await PairIds(id);

            // Single checks that exactly one shape difference exists for the pair; its distances
            // and coordinates come back as strings.
            var geomDiff = (await _services.Get($"geomDiffResults/{id}?firstComponentId={c1}&secondComponentId={d1}&geomDiffType=shape")).EnumerateArray().Single();
            Assert.Equal(7, geomDiff.GetProperty("geomDiffId").GetInt64());
            Assert.Equal("0.5", geomDiff.GetProperty("firstProperty").GetProperty("maxDist").GetString());
            Assert.Equal("1 2 4", geomDiff.GetProperty("secondProperty").GetProperty("maxDistCod").GetString());
            var brepAttr = (await _services.Get($"brepAttrResults/{id}")).EnumerateArray().Single();
            Assert.Equal(("rgb", "diff", "red", "blue"), (Text(brepAttr, "propertyKey"), Text(brepAttr, "result"),
                brepAttr.GetProperty("firstProperty").GetProperty("values")[0].GetString(), brepAttr.GetProperty("secondProperty").GetProperty("values")[0].GetString()));
        }

        [Fact]
        public async Task Instance_results_give_the_compared_instance_properties()
        {
            var id = await ImportConfiguratorFile();

            // Two instance position comparisons: one with equal values, and one whose second value
            // differs in its last number.
            Assert.Equal(new[] { "position|0 0 0|0 0 0|same", "position|0 0 0|0 0 1|diff" },
                Rows(await _services.Get($"instanceCompareResults/{id}"), "propertyKey", "firstValue", "secondValue", "result"));
        }

        [Fact]
        public async Task Grouping_results_and_element_type_settings_come_from_the_file()
        {
            var id = await ImportConfiguratorFile();
            var (c1, d1, e1, f1) = await PairIds(id);

            // The Face pair groups on area and the Component pair on name, both in the same group.
            Assert.Equal(new[] { "area|True" },
                Rows(await _services.Get($"groupingResults/properties/{id}?elementType=Face&firstId={e1}&secondId={f1}"), "propertyKey", "inSameGroup"));
            Assert.Equal(new[] { "name|True" },
                Rows(await _services.Get($"groupingResults/properties/{id}?elementType=Component&firstId={c1}&secondId={d1}"), "propertyKey", "inSameGroup"));
            // Read straight from the file, both element types are enabled, unlike the
            // Setting-driven update in the setting job tests.
            Assert.Equal(new[] { "Component|True", "Face|True" },
                Rows(await _services.Get($"elementTypeSettings/{id}"), "elementType", "isEnabled"));
        }

        [Fact]
        public async Task Home_redirects_to_the_swagger_page()
        {
            // The client does not follow redirects, so the 302 and its Location header can be
            // read.
            var home = await Report.GetAsync("/");
            Assert.Equal(HttpStatusCode.Redirect, home.StatusCode);
            Assert.Equal("/swagger", home.Headers.Location.OriginalString);

            var page = await Report.GetAsync("/swagger/index.html");
            Assert.Equal(HttpStatusCode.OK, page.StatusCode);
            // The generated swagger document must list the import path under the Report API
            // prefix.
            var document = JsonDocument.Parse(await Report.GetStringAsync("/swagger/v1/swagger.json")).RootElement;
            Assert.True(document.GetProperty("paths").TryGetProperty("/api/v1/report/configuratorFiles/import", out _));
        }
    }
}
