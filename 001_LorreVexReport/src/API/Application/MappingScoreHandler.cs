/*
 * Computes scores for the properties of two elements or two components using the cadvalidator
 * scoring script. Each public method gathers both sides' properties keyed by PropertyKey and the
 * mapping logic snippets from the setting service. CalculateMappingScores then writes a JSON pair
 * list into the work folder, plus an XML element map when component summaries are given. It runs
 * CadValidatorExecutor and reads the scores JSON that the script leaves behind. The run is
 * cancelled through ApplicationStopping when the host shuts down. Because the file names are
 * fixed, calls that share a work folder overwrite each other's inputs and outputs.
 */
using LorreVex.Report.API.DTO;
using LorreVex.Report.API.Queries;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Xml.Linq;
using Utf8Json;
using Utf8Json.Resolvers;

namespace LorreVex.Report.API.Application
{
    public class MappingScoreHandler
    {
        private readonly IHostApplicationLifetime _lifetime;

        private readonly IServiceProvider _serviceProvider;

        private readonly ILogger _logger;

        private readonly IConfiguratorFileQueries _queries;

        private readonly SettingServiceQueries _settingServiceQueries;

        public MappingScoreHandler(IHostApplicationLifetime lifetime, IServiceProvider serviceProvider, IConfiguratorFileQueries queries,
            SettingServiceQueries settingServiceQueries)
        {
            _lifetime = lifetime;
            _serviceProvider = serviceProvider;
            _logger = _serviceProvider.GetRequiredService<ILogger<MappingScoreHandler>>();
            _queries = queries;
            _settingServiceQueries = settingServiceQueries;
        }

        /// <summary>
        /// The first element's type selects which snippets apply. The configurator file's component
        /// summaries are passed along so that an element map is written. ToDictionary throws on a
        /// duplicate PropertyKey within one side.
        /// </summary>
        public async Task<IEnumerable<MappingScore>> GetElementMappingScores(Guid configuratorFileId, Guid firstElementId, Guid secondElementId,
            int? draftRevision, string workFolder, string asfalisModuleFolder, string settingServiceUrl)
        {
            var draft = await _queries.GetValidationDraftRevision(configuratorFileId);
            var elementType = await _queries.GetElementType(firstElementId);
            var firstProperties = (await _queries.GetProperties(firstElementId)).ToDictionary(x => x.PropertyKey, x => x);
            var secondProperties = (await _queries.GetProperties(secondElementId)).ToDictionary(x => x.PropertyKey, x => x);
            // The draft id comes from the configurator file's validation draft. draftRevision may
            // be null and is passed through as given.
            var mappingSettingLogicSnippets = (await _settingServiceQueries.GetMappingSettingLogicSnippets(settingServiceUrl, draft.DraftId, draftRevision, elementType)).ToDictionary(x => x.PropertyKey, x => x);

            var componentSummaries = await _queries.GetComponentSummaries(configuratorFileId);

            return await CalculateMappingScores(firstProperties, secondProperties, mappingSettingLogicSnippets, workFolder, asfalisModuleFolder, componentSummaries);
        }

        /// <summary>
        /// Snippets are fetched with the fixed type "Component", and no component summaries are
        /// passed, so the script runs without an element map.
        /// </summary>
        public async Task<IEnumerable<MappingScore>> GetComponentMappingScores(Guid configuratorFileId, Guid firstComponentId, Guid secondComponentId,
            int? draftRevision, string workFolder, string asfalisModuleFolder, string settingServiceUrl)
        {
            var draft = await _queries.GetValidationDraftRevision(configuratorFileId);
            var firstProperties = (await _queries.GetComponentMappingProperties(firstComponentId)).ToDictionary(x => x.PropertyKey, x => x);
            var secondProperties = (await _queries.GetComponentMappingProperties(secondComponentId)).ToDictionary(x => x.PropertyKey, x => x);
            var mappingSettingLogicSnippets = (await _settingServiceQueries.GetMappingSettingLogicSnippets(settingServiceUrl, draft.DraftId, draftRevision, "Component")).ToDictionary(x => x.PropertyKey, x => x);

            return await CalculateMappingScores(firstProperties, secondProperties, mappingSettingLogicSnippets, workFolder, asfalisModuleFolder);
        }

        private async Task<IEnumerable<MappingScore>> CalculateMappingScores(Dictionary<string, Property> firstProperties, Dictionary<string, Property> secondProperties,
            Dictionary<string, LogicSnippet> mappingSettingLogicSnippets, string workFolder, string asfalisModuleFolder, IEnumerable<ComponentSummary> componentSummaries = null)
        {
            var pairElementsPropertyListPath = Path.Combine(workFolder, "pairElementsPropertyList.json");
            string elementMapFilePath = null;
            var pairElementsScoresPath = Path.Combine(workFolder, "pairElementsScores.json");

            await CreatePairElementsPropertyList(firstProperties, secondProperties, mappingSettingLogicSnippets, pairElementsPropertyListPath);

            // When the summaries are null, elementMapFilePath stays null and the executor leaves
            // out the -e argument.
            if (componentSummaries != null)
            {
                elementMapFilePath = Path.Combine(workFolder, "elementMapFile.xml");

                CreateElementMapFile(componentSummaries, elementMapFilePath);
            }

            var cadValidatorExecutor = new CadValidatorExecutor(_serviceProvider);
            // A nonzero exit code or a shutdown makes this await throw, so the scores file is then
            // not read.
            await cadValidatorExecutor.CalculateScoresForPairElements(asfalisModuleFolder, workFolder,
                pairElementsPropertyListPath, pairElementsScoresPath, elementMapFilePath, _lifetime.ApplicationStopping);

            using (var stream = File.Open(pairElementsScoresPath, FileMode.Open, FileAccess.Read))
            {
                // Reads the scores file that the script wrote to pairElementsScoresPath during the
                // run above.
                return await JsonSerializer.DeserializeAsync<IEnumerable<MappingScore>>(stream, StandardResolver.CamelCase);
            }
        }

        private async Task CreatePairElementsPropertyList(Dictionary<string, Property> firstProperties, Dictionary<string, Property> secondProperties,
            Dictionary<string, LogicSnippet> mappingSettingLogicSnippets, string pairElementsPropertyListPath)
        {
            var pairElementsPropertyList = new List<PairElementsProperty>();

            // The HashSet holds each key once, whether it occurs on one side or on both.
            foreach (var key in new HashSet<string>(firstProperties.Keys.Concat(secondProperties.Keys)))
            {
                firstProperties.TryGetValue(key, out var firstProperty);
                secondProperties.TryGetValue(key, out var secondProperty);

                // キー accuracy_of_container::.NumberOfFacce と !Emp::record_time[0].Time の考慮
                // 物理プロパティに属する NumberOfFacce は連続したプロパティ値のキー index が含まれておらず、
                // E7の記録属性に属する Time は index が含まれているため、正規表現で処理を共通化している。
                var regexKey = Regex.Replace(key, @"\[\d+\]$", "[]");
                mappingSettingLogicSnippets.TryGetValue(regexKey, out var mappingSettingLogicSnippet);

                // Every key comes from at least one side, so one of the two properties is non-null
                // and supplies ValueType, with the first side preferred. The value missing from
                // the other side is null. IsEnabled is true only when a snippet was found for the
                // normalized key.
                var item = new PairElementsProperty()
                {
                    Key = key,
                    ValueType = firstProperty != null ? firstProperty.ValueType : secondProperty.ValueType,
                    FirstValue = firstProperty?.Value,
                    SecondValue = secondProperty?.Value,
                    IsEnabled = mappingSettingLogicSnippet != null,
                    LogicSnippet = mappingSettingLogicSnippet?.Snippet,
                };

                pairElementsPropertyList.Add(item);
            }

            // FileMode.Create replaces the pair list left by an earlier call in the same work
            // folder.
            using (var stream = new FileStream(pairElementsPropertyListPath, FileMode.Create))
                await JsonSerializer.SerializeAsync(stream, pairElementsPropertyList, StandardResolver.CamelCase);
        }

        /// <summary>
        /// Only summaries in which both component ids are non-null become an ElementMap, with the
        /// first id as source and the second as target; the rest are skipped.
        /// </summary>
        private void CreateElementMapFile(IEnumerable<ComponentSummary> componentSummaries, string elementMapFilePath)
        {
            XNamespace ns = "http://www.vendor.example/2006/ASFALIS-NS/CadValidator/ElementMapFile/";
            var elementMaps = new List<XElement>();
            foreach (var componentSummary in componentSummaries)
            {
                if (componentSummary.FirstComponentEnfId != null && componentSummary.SecondComponentEnfId != null)
                {
                    var elementMap = new XElement(ns + "ElementMap");
                    elementMap.SetAttributeValue("source", componentSummary.FirstComponentEnfId);
                    elementMap.SetAttributeValue("target", componentSummary.SecondComponentEnfId);
                    elementMaps.Add(elementMap);
                }
            }

            // Even with no pairs, the document is written with an empty Type element and empty
            // AssemblyTree, InstancePathDifferences and AliasPaths elements.
            XDocument document = new XDocument(
                new XDeclaration("1.0", "utf-8", "true"),
                new XElement(ns + "ElementMapFile",
                    new XAttribute("version", "1.0"),
                    new XElement(ns + "ElementMaps",
                        new XElement(ns + "Type",
                            new XAttribute("key", "Component"),
                            elementMaps
                        )
                    ),
                    new XElement(ns + "AssemblyTree"),
                    new XElement(ns + "InstancePathDifferences"),
                    new XElement(ns + "AliasPaths")
                )
            );

            using (var stream = new FileStream(elementMapFilePath, FileMode.Create))
                document.Save(stream);
        }
    }
}
