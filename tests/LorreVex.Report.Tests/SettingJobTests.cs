/*
 * Tests Report web jobs that need the Setting service or the cadvalidator tool, through the shared
 * running services. ProjectZip builds a project zip in memory with a configurator file, customize
 * table and utility, parameter file and an index.json carrying the version. ImportProjectFile
 * uploads it and returns the ids and preview flag the later requests need. Each export, mapping
 * score and update test imports its own project first, so it relies on no other test's data; the
 * last test starts a separate Report instance with neither -e nor -a.
 */
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Http;
using System.Text.Json;
using Xunit;

namespace LorreVex.Report.Tests
{
    /// <summary>
    /// The Report web jobs that reach the Setting service (-e) and the cadvalidator stand-in (-a).
    /// </summary>
    [Collection("services")]
    public class SettingJobTests
    {
        /// <summary>
        /// Shared with ServicesFixture so every request path starts at the Report API root.
        /// </summary>
        private const string Api = ServicesFixture.Api;
        // Component is not compared under these settings, unlike in the configurator file.
        private const string CustomizeTable =
            "element_type,property,resource_id,category,value_type,mapping_weight,execution_type\r\n" +
            "Face,-,RES_FACE,,,,compare\r\nFace,area,RES_AREA,geometry,Double,1,compare\r\nFace,color,RES_COLOR,attribute,String,1,compare\r\n" +
            "Component,-,RES_COMP,,,,\r\nComponent,mass,RES_MASS,physical,Double,1,\r\n";
        private readonly ServicesFixture _services;
        private HttpClient Report => _services.Report;

        public SettingJobTests(ServicesFixture services)
        {
            _services = services;
        }

        /// <summary>
        /// The defaults give an importable project; withConfigurator false drops configurator.json
        /// and version sets the value written to index.json, which the export test uses to get both
        /// refusals.
        /// </summary>
        private static byte[] ProjectZip(bool withConfigurator = true, string version = "1.4.0")
        {
            using var memory = new MemoryStream();
            // The archive is disposed at the end of this block, before ToArray, so its central
            // directory is written into the stream; reading the stream earlier would give an
            // incomplete zip.
            using (var zip = new ZipArchive(memory, ZipArchiveMode.Create))
            {
                void Add(string name, string text)
                {
                    // Each entry is written and closed before the next is created, as ZipArchive
                    // in Create mode allows only one open entry at a time.
                    using var writer = new StreamWriter(zip.CreateEntry(name).Open());
                    writer.Write(text);
                }
                if (withConfigurator)
                {
                    Add("configurator.json", File.ReadAllText(TestData.ConfiguratorPath));
                }
                Add("customize_table.csv", CustomizeTable);
                Add("customize_utility.rb", "# customize utility\n");
                Add("cadvalidator.prm", "[GEOMDIFF]\r\nTolerance=0.01\r\n");
                // previewUpdated is written as true here, and the first import reports it back in
                // its metadata.
                Add("index.json", $"{{\"version\":\"{version}\",\"previewUpdated\":true}}");
            }
            return memory.ToArray();
        }

        /// <summary>
        /// The ids one import returns: preview master, configurator file, the Setting-side
        /// configuration and its validation setting draft, plus the imported previewUpdated flag.
        /// </summary>
        private record ProjectFile(Guid PreviewMasterId, Guid ConfiguratorFileId, Guid ConfigurationId, Guid DraftId, bool PreviewUpdated);

        private async Task<ProjectFile> ImportProjectFile(byte[] zip)
        {
            // Name and comment go in the query and the zip goes as the multipart file; any status
            // but 200 fails with the body as message.
            var response = await ServicesFixture.Upload(Report, Api + "projectFile/import?name=project&comment=c", zip, "projectFile.zip");
            var body = await response.Content.ReadAsStringAsync();
            Assert.True(response.StatusCode == HttpStatusCode.OK, body);
            var json = JsonDocument.Parse(body).RootElement;
            var configuration = json.GetProperty("configuration");
            return new ProjectFile(json.GetProperty("previewMasterId").GetGuid(), json.GetProperty("configuratorFileId").GetGuid(),
                configuration.GetProperty("id").GetGuid(), configuration.GetProperty("validationSettingDraft").GetProperty("id").GetGuid(),
                json.GetProperty("metadata").GetProperty("previewUpdated").GetBoolean());
        }

        /// <summary>
        /// Sorted "first/second=result" strings, so two files' component results can be compared as
        /// arrays regardless of order.
        /// </summary>
        private async Task<string[]> ComponentResults(Guid configuratorFileId) =>
            (await _services.Get($"componentSummaries/{configuratorFileId}")).EnumerateArray()
                .Select(x => $"{x.GetProperty("firstComponentEnfId")}/{x.GetProperty("secondComponentEnfId")}={x.GetProperty("result")}").OrderBy(x => x).ToArray();

        [Fact]
        public async Task Project_file_export_gives_a_zip_that_imports_back()
        {
            var project = await ImportProjectFile(ProjectZip());
            Assert.True(project.PreviewUpdated);

            // The export asks for previewUpdated=false, which the reimport below then reports as
            // its preview flag.
            var export = await Report.GetAsync(Api + $"projectFile/export?configuratorFileId={project.ConfiguratorFileId}&configurationId={project.ConfigurationId}" +
                $"&validationSettingDraftId={project.DraftId}&previewUpdated=false");
            Assert.Equal(HttpStatusCode.OK, export.StatusCode);
            var bytes = await export.Content.ReadAsByteArrayAsync();
            using (var zip = new ZipArchive(new MemoryStream(bytes)))
            {
                Assert.Equal(new[] { "cadvalidator.prm", "configurator.json", "customize_table.csv", "customize_utility.rb", "index.json" },
                    zip.Entries.Select(x => x.FullName).OrderBy(x => x));
                // The customize part comes back from the Setting service.
                var table = new StreamReader(zip.GetEntry("customize_table.csv").Open()).ReadToEnd();
                // Checks that the Face area row comes back through the Setting service, matched
                // only up to the weight column.
                Assert.Contains("Face,area,RES_AREA,geometry,Double,", table);
                Assert.Equal("# customize utility\n", new StreamReader(zip.GetEntry("customize_utility.rb").Open()).ReadToEnd());
            }

            var again = await ImportProjectFile(bytes);
            Assert.False(again.PreviewUpdated);
            // Each import makes a new Setting configuration, yet both files give the same
            // component results.
            Assert.NotEqual(project.ConfigurationId, again.ConfigurationId);
            Assert.Equal(await ComponentResults(project.ConfiguratorFileId), await ComponentResults(again.ConfiguratorFileId));

            // Without configurator.json, and with a version newer than 1.4.0, the import is
            // refused with 400; for the version case the body names the version.
            var withoutConfigurator = await ServicesFixture.Upload(Report, Api + "projectFile/import", ProjectZip(withConfigurator: false), "projectFile.zip");
            Assert.Equal(HttpStatusCode.BadRequest, withoutConfigurator.StatusCode);
            var newerVersion = await ServicesFixture.Upload(Report, Api + "projectFile/import", ProjectZip(version: "1.5.0"), "projectFile.zip");
            Assert.Equal(HttpStatusCode.BadRequest, newerVersion.StatusCode);
            Assert.Equal("Incompatible version 1.5.0", await newerVersion.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Mapping_scores_are_computed_for_the_keys_with_a_mapping_logic()
        {
            var project = await ImportProjectFile(ProjectZip());
            var id = project.ConfiguratorFileId;
            // c1 and e1 are the first sides of the paired component and element that differ, so
            // they have properties to score.
            var component = (await _services.Get($"componentSummaries/{id}")).EnumerateArray().Single(x => x.GetProperty("firstComponentEnfId").GetString() == "c1");
            var element = (await _services.Get($"elementSummaries/{id}")).EnumerateArray().Single(x => x.GetProperty("firstElementEnfId").GetString() == "e1");

            // Element scores are asked with the Setting configuration id; component scores are
            // asked without one.
            var elementScores = await _services.Get($"elementMappingScores/{id}?firstElementId={element.GetProperty("firstElementId")}&secondElementId={element.GetProperty("secondElementId")}&configurationId={project.ConfigurationId}");
            var componentScores = await _services.Get($"componentMappingScores/{id}?firstComponentId={component.GetProperty("firstComponentId")}&secondComponentId={component.GetProperty("secondComponentId")}");

            // area 10 against 12, color equal, mass 1.5 against 1.6.
            var scores = elementScores.EnumerateArray().Concat(componentScores.EnumerateArray())
                .ToDictionary(x => x.GetProperty("propertyKey").GetString(), x => (Math.Round(x.GetProperty("score").GetDouble(), 4), x.GetProperty("isCalculated").GetBoolean()));
            // The expected numbers equal smaller over larger: 10/12 ≈ 0.8333 for area, 1.5/1.6 =
            // 0.9375 for mass and 1 for the equal colors, after rounding to four places.
            Assert.Equal(new Dictionary<string, (double, bool)> { ["area"] = (0.8333, true), ["color"] = (1, true), ["mass"] = (0.9375, true) }, scores);
        }

        [Fact]
        public async Task Update_makes_a_file_under_the_setting_service_settings_and_reuses_it_without_force()
        {
            var project = await ImportProjectFile(ProjectZip());
            // Update works on the preview master and names the Setting configuration and draft
            // that the import created.
            var update = $"configuratorFiles/update/{project.PreviewMasterId}?settingServiceConfigurationId={project.ConfigurationId}&validationSettingDraftId={project.DraftId}";

            // force=true makes a new configurator file even though the import already made one.
            var forced = await Report.PostAsync(Api + update + "&force=true", null);
            Assert.Equal(HttpStatusCode.OK, forced.StatusCode);
            var updatedId = JsonSerializer.Deserialize<Guid>(await forced.Content.ReadAsStringAsync());
            Assert.NotEqual(project.ConfiguratorFileId, updatedId);
            // The forced file keeps the imported component results, while its element type
            // settings now follow the Setting service's customize table.
            Assert.Equal(await ComponentResults(project.ConfiguratorFileId), await ComponentResults(updatedId));
            // The customize table of the Setting service turned Component comparison off.
            Assert.Equal(new[] { "Component=False", "Face=True" },
                (await _services.Get($"elementTypeSettings/{updatedId}")).EnumerateArray().Select(x => $"{x.GetProperty("elementType")}={x.GetProperty("isEnabled")}").OrderBy(x => x));

            // Without force, both calls answer the same id, and that id is the file made by the
            // import, not the forced one.
            var first = await (await Report.PostAsync(Api + update, null)).Content.ReadAsStringAsync();
            var second = await (await Report.PostAsync(Api + update, null)).Content.ReadAsStringAsync();
            Assert.Equal(first, second);
            Assert.Equal(project.ConfiguratorFileId, JsonSerializer.Deserialize<Guid>(first));
        }

        [Fact]
        public async Task Jobs_needing_the_setting_service_or_the_tool_fail_when_e_or_a_is_unset()
        {
            // StartReport with no options gives a Report service with neither -e nor -a, on its
            // own database.
            using var report = ServicesFixture.Client(_services.StartReport());
            var id = Guid.NewGuid();

            var import = await ServicesFixture.Upload(report, Api + "projectFile/import", ProjectZip(), "projectFile.zip");
            // Import needs -e and answers 400 with a message naming it, while mapping scores and
            // update answer 500.
            Assert.Equal(HttpStatusCode.BadRequest, import.StatusCode);
            Assert.Equal("argument -e is not set.", await import.Content.ReadAsStringAsync());
            var scores = await report.GetAsync(Api + $"elementMappingScores/{id}?firstElementId={id}&secondElementId={id}");
            Assert.Equal(HttpStatusCode.InternalServerError, scores.StatusCode);
            var update = await report.PostAsync(Api + $"configuratorFiles/update/{id}?settingServiceConfigurationId={id}&validationSettingDraftId={id}", null);
            Assert.Equal(HttpStatusCode.InternalServerError, update.StatusCode);
        }
    }
}
