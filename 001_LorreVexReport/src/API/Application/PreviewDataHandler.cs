/*
 * Translates between a serialized PreviewData object graph and the comparison entities stored
 * through the injected repositories, in both directions. Import rebuilds both models first and
 * fills an ImportCache per model side, so that later pairs, results, grouping entries and settings
 * can turn enfids and alias indexes into the new entities. It then adds pairs and results for
 * items the file left unpaired and ends with one IntegratedResult per stored result. Export reads
 * the repositories for one configurator file and turns entity ids back into enfids and alias
 * indexes through small lookup helpers. Both public methods log any exception and return null
 * instead of throwing.
 */
using ProjectFileMetadata = LorreVex.Report.API.DTO.ProjectFileMetadata;
using LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
using LorreVex.Report.Domain.Compare.ComponentResultAggregate;
using LorreVex.Report.Domain.Compare.ElementResultAggregate;
using LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
using LorreVex.Report.Domain.Compare.InstanceResultAggregate;
using LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.ElementTypeSettingAggregate;
using LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;
using LorreVex.Report.Domain.Information.ValidationSettingAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Report.Domain.Mapping.ElementPairAggregate;
using LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
using LorreVex.Report.Domain.Mapping.InstancePairAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Application
{
    /// <summary>
    /// Holds no state besides the injected dependencies. Each Import call builds its own
    /// ImportCache, so separate calls share only the repositories.
    /// </summary>
    public class PreviewDataHandler : IPreviewDataHandler
    {
        /// <summary>
        /// Used only for the error entries written when Import or Export fails.
        /// </summary>
        private readonly Microsoft.Extensions.Logging.ILogger<PreviewDataHandler> _logger;
        /// <summary>
        /// One model row is added per side on import, and each is read back by id on export.
        /// </summary>
        private readonly Domain.ComparableModel.ModelAggregate.IModelRepository _modelRepository;
        private readonly Domain.ComparableModel.InstanceAggregate.IInstanceRepository _instanceRepository;
        private readonly Domain.ComparableModel.ComponentAggregate.IComponentRepository _componentRepository;
        private readonly Domain.ComparableModel.ElementAggregate.IElementRepository _elementRepository;
        private readonly Domain.ConfiguratorFileAggregate.IConfiguratorFileRepository _configuratorFileRepository;
        private readonly Domain.Mapping.ComponentPairAggregate.IComponentPairRepository _componentPairRepository;
        private readonly Domain.Mapping.ElementPairAggregate.IElementPairRepository _elementPairRepository;
        private readonly Domain.Mapping.InstancePairAggregate.IInstancePairRepository _instancePairRepository;
        /// <summary>
        /// Holds one ElementResult per element pair, including the ones built for unpaired
        /// elements. Export reads them back one pair at a time through GetByElementPair.
        /// </summary>
        private readonly Domain.Compare.ElementResultAggregate.IElementResultRepository _elementResultRepository;
        private readonly Domain.Compare.InstanceResultAggregate.IInstanceResultRepository _instanceResultRepository;
        private readonly Domain.Compare.BrepAttrResultAggregate.IBrepAttrResultRepository _brepAttrResultRepository;
        private readonly Domain.Compare.GeomDiffResultAggregate.IGeomDiffResultRepository _geomDiffResultRepository;
        private readonly Domain.Compare.ComponentResultAggregate.IComponentResultRepository _componentResultRepository;
        /// <summary>
        /// Receives an index row for every component, element, instance, geometry-diff and B-rep
        /// attribute result created by one import, each tagged with its ResultType. Export does not
        /// read this repository.
        /// </summary>
        private readonly Domain.Compare.IntegratedResultAggregate.IIntegratedResultRepository _integratedResultRepository;
        /// <summary>
        /// Grouping results store their candidate pairs as entity ids, while the file stores
        /// enfids. Both directions translate through the component or element lookup, chosen by
        /// ElementType.
        /// </summary>
        private readonly Domain.Mapping.GroupingResultAggregate.IGroupingResultRepository _groupingResultRepository;
        private readonly Domain.ElementTypeSettingAggregate.IElementTypeSettingRepository _elementTypeSettingRepository;
        private readonly Domain.Information.ExecutionPropertyAggregate.IExecutionPropertyRepository _executionPropertyRepository;
        private readonly Domain.Information.ValidationSettingAggregate.IValidationSettingRepository _validationSettingRepository;

        /// <summary>
        /// Every dependency is required. A null argument throws ArgumentNullException here, so a
        /// handler never exists with a missing repository.
        /// </summary>
        public PreviewDataHandler(
            Microsoft.Extensions.Logging.ILogger<PreviewDataHandler> logger,
            Domain.ComparableModel.ModelAggregate.IModelRepository modelRepository,
            Domain.ComparableModel.InstanceAggregate.IInstanceRepository instanceRepository,
            Domain.ComparableModel.ComponentAggregate.IComponentRepository componentRepository,
            Domain.ComparableModel.ElementAggregate.IElementRepository elementRepository,
            Domain.ConfiguratorFileAggregate.IConfiguratorFileRepository configuratorFileRepository,
            Domain.Mapping.ComponentPairAggregate.IComponentPairRepository componentPairRepository,
            Domain.Mapping.ElementPairAggregate.IElementPairRepository elementPairRepository,
            Domain.Mapping.InstancePairAggregate.IInstancePairRepository instancePairRepository,
            Domain.Compare.ElementResultAggregate.IElementResultRepository elementResultRepository,
            Domain.Compare.InstanceResultAggregate.IInstanceResultRepository instanceResultRepository,
            Domain.Compare.BrepAttrResultAggregate.IBrepAttrResultRepository brepAttrResultRepository,
            Domain.Compare.GeomDiffResultAggregate.IGeomDiffResultRepository geomDiffResultRepository,
            Domain.Compare.ComponentResultAggregate.IComponentResultRepository componentResultRepository,
            Domain.Compare.IntegratedResultAggregate.IIntegratedResultRepository integratedResultRepository,
            Domain.Mapping.GroupingResultAggregate.IGroupingResultRepository groupingResultRepository,
            Domain.ElementTypeSettingAggregate.IElementTypeSettingRepository elementTypeSettingRepository,
            Domain.Information.ExecutionPropertyAggregate.IExecutionPropertyRepository executionPropertyRepository,
            Domain.Information.ValidationSettingAggregate.IValidationSettingRepository validationSettingRepository)
        {
            this._logger = logger ?? throw new ArgumentNullException(nameof(logger));
            this._modelRepository = modelRepository ?? throw new ArgumentNullException(nameof(modelRepository));
            this._instanceRepository = instanceRepository ?? throw new ArgumentNullException(nameof(instanceRepository));
            this._componentRepository = componentRepository ?? throw new ArgumentNullException(nameof(componentRepository));
            this._elementRepository = elementRepository ?? throw new ArgumentNullException(nameof(elementRepository));
            this._configuratorFileRepository = configuratorFileRepository ?? throw new ArgumentNullException(nameof(configuratorFileRepository));
            this._componentPairRepository = componentPairRepository ?? throw new ArgumentNullException(nameof(componentPairRepository));
            this._elementPairRepository = elementPairRepository ?? throw new ArgumentNullException(nameof(elementPairRepository));
            this._instancePairRepository = instancePairRepository ?? throw new ArgumentNullException(nameof(instancePairRepository));
            this._elementResultRepository = elementResultRepository ?? throw new ArgumentNullException(nameof(elementResultRepository));
            this._instanceResultRepository = instanceResultRepository ?? throw new ArgumentNullException(nameof(instanceResultRepository));
            this._brepAttrResultRepository = brepAttrResultRepository ?? throw new ArgumentNullException(nameof(brepAttrResultRepository));
            this._geomDiffResultRepository = geomDiffResultRepository ?? throw new ArgumentNullException(nameof(geomDiffResultRepository));
            this._componentResultRepository = componentResultRepository ?? throw new ArgumentNullException(nameof(componentResultRepository));
            this._integratedResultRepository = integratedResultRepository ?? throw new ArgumentNullException(nameof(integratedResultRepository));
            this._groupingResultRepository = groupingResultRepository ?? throw new ArgumentNullException(nameof(groupingResultRepository));
            this._elementTypeSettingRepository = elementTypeSettingRepository ?? throw new ArgumentNullException(nameof(elementTypeSettingRepository));
            this._executionPropertyRepository = executionPropertyRepository ?? throw new ArgumentNullException(nameof(executionPropertyRepository));
            this._validationSettingRepository = validationSettingRepository ?? throw new ArgumentNullException(nameof(validationSettingRepository));

        }

        #region Import
        /// <summary>
        /// Imports in a fixed order because each stage resolves references through cache entries
        /// made by earlier stages: models, settings and grouping, component and element pairs,
        /// unpaired fill-ins, instance pairs, geometry and B-rep results, and finally the
        /// integrated index. regardUsingEnfAsCantCompare only affects element property results read
        /// from the file. Returns the new ConfiguratorFile, or null after logging if any step
        /// throws.
        /// </summary>
        public ConfiguratorFile Import(PreviewData.PreviewData data, bool regardUsingEnfAsCantCompare)
        {
            try
            {
                // Maps enfids and alias indexes to the entities created during this import, looked
                // up per ModelSide. It lives only for this call.
                ImportCache cache = new ImportCache();

                // A file without a version field is treated as version 1.0.0 before the
                // compatibility check. An incompatible version throws, and the catch below turns
                // that into a null result.
                var version = data.version ?? "1.0.0";
                if (!ProjectFileMetadata.IsValidFileVersion(version))
                    throw new Exception("Incompatible version " + version);

                // Each model must be imported before anything else on its side, because every
                // later lookup with that ModelSide depends on the entries ImportModel caches.
                var firstModel = ImportModel(data.FirstModel, cache, ImportCache.ModelSide.First);
                var secondModel = ImportModel(data.SecondModel, cache, ImportCache.ModelSide.Second);
                // Both models exist before the ConfiguratorFile is created, and every row added
                // later is attached to this instance.
                var configuratorFile = _configuratorFileRepository.Add(new ConfiguratorFile(firstModel, secondModel));

                // Grouping
                if (data.GroupingResults != null)
                {
                    // The Select is deferred, so CreateGroupingResult and its cache lookups run
                    // only as BulkInsert enumerates the sequence. Both models are already cached
                    // at this point.
                    _groupingResultRepository.BulkInsert(data.GroupingResults.Select(
                        x => CreateGroupingResult(x, configuratorFile, cache)));
                }

                // Element Type Settings
                if (data.ElementTypeSettings != null)
                {
                    // Element type settings need no cache lookups. Each entry is tied only to the
                    // new ConfiguratorFile.
                    _elementTypeSettingRepository.BulkInsert(data.ElementTypeSettings.Select(
                        x => CreateElementTypeSetting(x, configuratorFile)));
                }

                // Execution Properties
                if (data.ExecutionProperties != null)
                {
                    // Execution properties are copied as key and value, one row per file entry.
                    _executionPropertyRepository.BulkInsert(data.ExecutionProperties.Select(
                        x => CreateExecutionProperty(x, configuratorFile)));
                }

                // Validation Settings
                if (data.ValidationSettings != null)
                {
                    // The indexed Select overload passes each setting's zero-based position in the
                    // file as its order. For example, the third entry gets order 2.
                    _validationSettingRepository.BulkInsert(data.ValidationSettings.Select(
                        (x, index) => CreateValidationSetting(x, configuratorFile, index)));
                }

                // These sets record which component enfids on each side already have a file pair,
                // so the unpaired passes below can find the rest.
                HashSet<string> componentPairFirstEnfids = new HashSet<string>();
                HashSet<string> componentPairSecondEnfids = new HashSet<string>();
                List<ComponentPair> componentPairs = new List<ComponentPair>();
                // A missing ComponentPairs list becomes an empty one, so the loop runs zero times
                // and every component is later treated as unpaired.
                data.ComponentPairs ??= new List<PreviewData.ComponentPair>();
                data.ComponentPairs.ForEach(x =>
                {
                    // CreateComponentPair also caches the pair under both enfids, which element
                    // pairs, geometry diffs and B-rep results use to find their owner.
                    componentPairs.Add(CreateComponentPair(x, configuratorFile, cache));
                    componentPairFirstEnfids.Add(x.FirstComponentEnfid);
                    componentPairSecondEnfids.Add(x.SecondComponentEnfid);
                });

                // Same bookkeeping for elements: the sets keep the element enfids already used by
                // a file element pair on each side.
                HashSet<string> elementPairFirstEnfids = new HashSet<string>();
                HashSet<string> elementPairSecondEnfids = new HashSet<string>();
                List<ElementPair> elementPairs = new List<ElementPair>();
                List<ElementResult> elementResults = new List<ElementResult>();
                // A missing ElementPairs list becomes empty, so every element of a paired
                // component is later filled in as unpaired.
                data.ElementPairs ??= new List<PreviewData.ElementPair>();
                data.ElementPairs.ForEach(x =>
                {
                    // Each file element pair yields both the pair and its ElementResult. The owner
                    // is found through ComponentPairFirstEnfid, so the component pair loop above
                    // must run first.
                    var result = CreateElementPairAndResult(x, configuratorFile, cache, regardUsingEnfAsCantCompare);
                    elementPairs.Add(result.elementPair);
                    elementResults.Add(result.elementResult);
                    elementPairFirstEnfids.Add(x.FirstElementEnfid);
                    elementPairSecondEnfids.Add(x.SecondElementEnfid);
                });

                // Collect Unpaired Elements
                CollectUnpairedElements(data.FirstModel, configuratorFile, componentPairFirstEnfids, elementPairFirstEnfids, elementPairs, elementResults, cache, Result.SourceOnly);
                // Fills in elements that the file did not pair but whose owner component is
                // paired: first for the first model, marked SourceOnly, then for the second,
                // marked TargetOnly. Elements of unpaired components are left to
                // CollectUnpairedComponents, so on one side the two passes never build two pairs
                // for the same element.
                CollectUnpairedElements(data.SecondModel, configuratorFile, componentPairSecondEnfids, elementPairSecondEnfids, elementPairs, elementResults, cache, Result.TargetOnly);

                // Collect Unpaired Components
                CollectUnpairedComponents(data.FirstModel, configuratorFile, componentPairFirstEnfids, componentPairs, elementPairs, elementResults, cache, Result.SourceOnly);
                // For every component whose enfid is missing from this side's pair set, adds a
                // pair with a null result. Each of that component's elements also gets a pair and
                // a result marked SourceOnly for the first model or TargetOnly for the second.
                CollectUnpairedComponents(data.SecondModel, configuratorFile, componentPairSecondEnfids, componentPairs, elementPairs, elementResults, cache, Result.TargetOnly);


                // Built after the unpaired passes, so the added component pairs also receive a
                // ComponentResult, one per pair.
                var componentResults = componentPairs.Select(x => new ComponentResult(configuratorFile, x)).ToList();

                // Component pairs are inserted before the component results and element pairs that
                // reference them, and element pairs before their results.
                _componentPairRepository.BulkInsert(componentPairs);
                _componentResultRepository.BulkInsert(componentResults);
                _elementPairRepository.BulkInsert(elementPairs);
                _elementResultRepository.BulkInsert(elementResults);

                // Instances are paired by alias index rather than enfid. These sets track which
                // alias indexes on each side the file already paired.
                HashSet<int> instancePairFirstAliasIndexes = new HashSet<int>();
                HashSet<int> instancePairSecondAliasIndexes = new HashSet<int>();
                List<InstancePair> instancePairs = new List<InstancePair>();
                List<InstanceResult> instanceResults = new List<InstanceResult>();
                // Each file instance pair produces one InstancePair and one InstanceResult,
                // resolved through the instances that ImportModel cached.
                data.InstancePairs.ForEach(x =>
                {
                    var result = CreateInstancePairAndResult(x, configuratorFile, cache);
                    instancePairs.Add(result.instancePair);
                    instanceResults.Add(result.instanceResult);
                    instancePairFirstAliasIndexes.Add(x.FirstInstanceAliasIndex);
                    instancePairSecondAliasIndexes.Add(x.SecondInstanceAliasIndex);
                });

                // Collect Unpaired Instances
                CollectUnpairedInstances(data.FirstModel, configuratorFile, instancePairFirstAliasIndexes, instancePairs, instanceResults, cache, Result.SourceOnly);
                // Every instance of each model that no file pair mentions gets its own pair and a
                // result with SourceOnly or TargetOnly on each of its properties.
                CollectUnpairedInstances(data.SecondModel, configuratorFile, instancePairSecondAliasIndexes, instancePairs, instanceResults, cache, Result.TargetOnly);

                _instancePairRepository.BulkInsert(instancePairs);
                _instanceResultRepository.BulkInsert(instanceResults);

                // This list stays empty when the file has no geometry-diff section, so the
                // integrated index below then gets no GeomDiff entries.
                List<GeomDiffResult> geomDiffResults = new List<GeomDiffResult>();
                if (data.GeomDiffResults != null)
                {
                    data.GeomDiffResults.ForEach(x =>
                    {
                        // The owning component pair is found by ComponentPairFirstEnfid, which
                        // Export writes from the pair's first component.
                        var result = CreateGeomDiffResult(x, configuratorFile, cache);
                        geomDiffResults.Add(result);
                    });

                    _geomDiffResultRepository.BulkInsert(geomDiffResults);
                }

                // Same pattern as geometry diffs: an absent section inserts nothing and adds no
                // integrated entries.
                List<BrepAttrResult> brepAttrResults = new List<BrepAttrResult>();
                if (data.BrepAttrResults != null)
                {
                    data.BrepAttrResults.ForEach(x =>
                    {
                        var result = CreateBrepAttrResult(x, configuratorFile, cache);
                        brepAttrResults.Add(result);
                    });
                    _brepAttrResultRepository.BulkInsert(brepAttrResults);
                }

                // Integrated Result
                var integratedResults = new List<IntegratedResult>();
                // Adds one IntegratedResult per stored result, grouped by kind in the order
                // component, element, instance, geometry diff, B-rep attribute. For example, 2
                // component pairs, 5 element results, 3 instance results and no diff sections give
                // 10 rows. This runs after every result has been bulk-inserted and reads each
                // result's Id at that point.
                integratedResults.AddRange(componentResults.Select(x => new IntegratedResult(configuratorFile, ResultType.Component, x.Id)));
                integratedResults.AddRange(elementResults.Select(x => new IntegratedResult(configuratorFile, ResultType.Element, x.Id)));
                integratedResults.AddRange(instanceResults.Select(x => new IntegratedResult(configuratorFile, ResultType.Instance, x.Id)));
                integratedResults.AddRange(geomDiffResults.Select(x => new IntegratedResult(configuratorFile, ResultType.GeomDiff, x.Id)));
                integratedResults.AddRange(brepAttrResults.Select(x => new IntegratedResult(configuratorFile, ResultType.BrepAttr, x.Id)));

                _integratedResultRepository.BulkInsert(integratedResults);

                return configuratorFile;
            }
            catch (Exception ex)
            {
                // Any failure, including an incompatible version or a failed lookup, is logged
                // with its message and stack trace and becomes a null return. Callers test for
                // null rather than catching.
                this._logger.LogError("Failed to import preview data: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
                return null;

            }
        }

        #endregion

        #region Export
        /// <summary>
        /// Rebuilds a PreviewData for one configurator file, stamped with the current schema
        /// version: both models first, then pairs and results, grouping results and the three
        /// settings sections. Sections with no rows stay null rather than empty, which Import
        /// accepts for the optional sections. Any exception is logged and yields null.
        /// </summary>
        public async Task<PreviewData.PreviewData> Export(ConfiguratorFile configuratorFile)
        {
            try
            {
                var data = new PreviewData.PreviewData();

                // Writes the current schema version, so Import's IsValidFileVersion check can
                // later accept or reject the file.
                data.version = ProjectFileMetadata.GetSchemaVersion();
                data.FirstModel = await this.ExportModel(configuratorFile.FirstModelId);
                data.SecondModel = await this.ExportModel(configuratorFile.SecondModelId);

                // The pair and grouping exporters are awaited because they resolve ids
                // asynchronously. The three settings exporters only copy stored values and run
                // synchronously.
                await this.ExportPairAndResult(configuratorFile, data);
                await this.ExportGroupingResults(configuratorFile, data);
                this.ExportElementTypeSettings(configuratorFile, data);
                this.ExportExecutionProperties(configuratorFile, data);
                this.ExportValidationSettings(configuratorFile, data);

                return data;
            }
            catch (Exception ex)
            {
                this._logger.LogError("Failed to export preview data: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
                return null;
            }
        }
        #region Export Model
        /// <summary>
        /// Walks the model one component at a time, writing the component, then its elements, then
        /// its instances, so the output lists follow component order. Entity ids are replaced with
        /// enfids and alias indexes, the keys ImportModel resolves through its cache.
        /// </summary>
        private async Task<PreviewData.ModelData> ExportModel(Guid modelId)
        {
            var domainModel = await this._modelRepository.GetAsync(modelId);
            PreviewData.ModelData modelData = new PreviewData.ModelData();
            modelData.Model = new PreviewData.ModelInfo()
            {
                CadFile = domainModel.CadFile,
                CadId = domainModel.CadId,
                CadSize = domainModel.CadSize,
                CadVersion = domainModel.CadVersion,
                ExecutedCadVersion = domainModel.ExecutedCadVersion,
            };

            // The Components, Elements and Instances lists are created on first use, so a model
            // without components exports all three as null.
            var allComponent = this._componentRepository.GetAllInModel(modelId);
            foreach (var component in allComponent)
            {
                PreviewData.Component componentData = new PreviewData.Component();
                // Written as the type's ToString text. CreateComponent parses this field back with
                // Enumeration.FromDisplayName.
                componentData.ComponentType = component.Type.ToString();
                componentData.Enfid = component.EnfId;
                componentData.Name = component.Name;
                // A missing bounding box is written as null instead of throwing.
                componentData.BoundingBox = component.BoundingBox?.ToString();
                componentData.GeometryType = component.GeometryType;
                modelData.Components ??= new List<PreviewData.Component>();
                modelData.Components.Add(componentData);

                // Elements
                var allElements = this._elementRepository.GetAllInComponent(component.Id);
                // Elements are fetched per component. The enclosing component's enfid is recorded
                // on each element as its owner.
                foreach (var element in allElements)
                {
                    // OwnerComponent carries the enclosing component's enfid. CreateElement uses
                    // it to find the owner in the import cache.
                    PreviewData.Element elementData = new PreviewData.Element()
                    {
                        Enfid = element.EnfId,
                        Name = element.Name,
                        OwnerComponent = component.EnfId,
                        Type = element.Type.ToString(),
                        BoundingBox = element.BoundingBox?.ToString(),
                        ReferencePlane = element.ReferencePlane?.ToString(),
                    };
                    // Element properties keep their Category. Instance properties below are
                    // written without one.
                    foreach (var prop in element.Properties)
                    {
                        var propData = new PreviewData.Property()
                        {
                            Key = prop.Key,
                            Value = prop.Value,
                            ValueType = prop.ValueType,
                            DisplayValue = prop.DisplayValue,
                            Category = prop.Category,
                        };

                        elementData.Properties ??= new List<PreviewData.Property>();
                        elementData.Properties.Add(propData);
                    }

                    modelData.Elements ??= new List<PreviewData.Element>();
                    modelData.Elements.Add(elementData);
                }

                // Instances 
                var allInstances = _instanceRepository.GetAllInComponent(component.Id);
                // Instances are also fetched per component, so each instance is listed under the
                // component it belongs to in the repository.
                foreach (var instance in allInstances)
                {
                    // The original component is always resolved to an enfid, which costs one
                    // repository read per instance.
                    var instanceData = new PreviewData.Instance()
                    {
                        AliasIndex = instance.AliasIndex,
                        Enfid = instance.EnfId,
                        GlobalBoundingBox = instance.GlobalBoundingBox?.ToString(),
                        GlobalInstanceMatrix = instance.GlobalInstanceMatrix?.ToString(),
                        OriginalComponentEnfid = await GetComponentEnfId(instance.OriginalComponentId),
                    };

                    // The original instance id is resolved through the element repository. On
                    // import, CreateInstances looks up OriginalInstanceEnfid in the element cache,
                    // so both directions treat it as an element.
                    if (instance.OriginalInstanceId != null)
                    {
                        instanceData.OriginalInstanceEnfid = await GetElementEnfId((Guid)instance.OriginalInstanceId);
                    }

                    // An instance without a parent is taken as the model's top instance. If
                    // several have no parent, the last one visited sets TopInstanceAliasIndex.
                    if (instance.ParentInstanceId != null)
                    {
                        instanceData.ParentInstanceAliasIndex = await GetInstanceAliasIndex((Guid)instance.ParentInstanceId);
                    }
                    else
                    {
                        modelData.Model.TopInstanceAliasIndex = instance.AliasIndex;
                    }

                    // Always set, so an instance without children exports an empty list rather
                    // than null. SetChildInstances skips empty lists on import.
                    instanceData.ChildInstanceAliasIndexes = new List<int>();
                    // Task.WhenAll returns results in the order of its input tasks, so
                    // ChildInstanceAliasIndexes keeps the order of ChildInstanceIds even though
                    // the lookups may overlap.
                    var childIndexes = await Task.WhenAll(instance.ChildInstanceIds.Select(async x => await GetInstanceAliasIndex(x)));
                    instanceData.ChildInstanceAliasIndexes.AddRange(childIndexes);

                    // Instance properties carry no Category, matching the InstanceProperty
                    // constructor used on import.
                    foreach(var prop in instance.Properties)
                    {
                        var propData = new PreviewData.Property()
                        {
                            Key = prop.Key,
                            Value = prop.Value,
                            ValueType = prop.ValueType,
                            DisplayValue = prop.DisplayValue,
                        };

                        instanceData.Properties ??= new List<PreviewData.Property>();
                        instanceData.Properties.Add(propData);
                    }

                    modelData.Instances ??= new List<PreviewData.Instance>();
                    modelData.Instances.Add(instanceData);
                }
            }

            return modelData;
        }
        #endregion

        #region Export Pair And Result
        /// <summary>
        /// Writes component pairs and, nested under each one, its element pairs with property
        /// results, its geometry-diff results and its B-rep attribute results. Instance pairs
        /// follow, read for the whole configurator file. Each nested row is tagged with its pair's
        /// first component enfid, the key Import uses to find the owning pair.
        /// </summary>
        private async Task ExportPairAndResult(ConfiguratorFile configuratorFile, PreviewData.PreviewData data)
        {
            var allComponentPair = _componentPairRepository.GetAllPairInConfiguratorFile(configuratorFile.Id);
            foreach (var compoPair in allComponentPair)
            {
                // Both component ids are resolved to enfids. A null Result is written as null,
                // which CreateComponentPair reads back as null.
                var compoPairData = new PreviewData.ComponentPair()
                {
                    FirstComponentEnfid = await GetComponentEnfId((Guid)compoPair.FirstComponentId),
                    SecondComponentEnfid = await GetComponentEnfId((Guid)compoPair.SecondComponentId),
                    Result = compoPair.Result?.ToString(),
                };

                data.ComponentPairs ??= new List<PreviewData.ComponentPair>();
                data.ComponentPairs.Add(compoPairData);

                // export element pair and result per component pair
                var allElementPair = _elementPairRepository.GetAllPairInComponent(compoPair.Id);
                foreach (var elementPair in allElementPair)
                {
                    var elementPairData = new PreviewData.ElementPair();
                    // The pair's first component enfid lets Import find the owner through the
                    // cache entry that CreateComponentPair adds.
                    elementPairData.ComponentPairFirstEnfid = compoPairData.FirstComponentEnfid;
                    elementPairData.FirstElementEnfid = await GetElementEnfId((Guid)elementPair.FirstElementId);
                    elementPairData.SecondElementEnfid = await GetElementEnfId((Guid)elementPair.SecondElementId);
                    elementPairData.PropertyResults = new List<PreviewData.PropertyResult>();

                    // export element result by element pair
                    var elementPropertyResults = _elementResultRepository.GetByElementPair(elementPair.Id);
                    // One ElementResult is read per element pair and each of its property results
                    // is copied, including UsingEnf, which GetResult checks on import.
                    foreach (var propertyResult in elementPropertyResults.PropertyResults)
                    {
                        var propertyResultData = new PreviewData.PropertyResult();
                        propertyResultData.Key = propertyResult.Key;
                        propertyResultData.Result = propertyResult.Result.ToString();
                        propertyResultData.UsingEnf = propertyResult.UsingEnf;
                        elementPairData.PropertyResults.Add(propertyResultData);
                    }

                    data.ElementPairs ??= new List<PreviewData.ElementPair>();
                    data.ElementPairs.Add(elementPairData);
                }

                // export geomDiff result per component pair
                var allGeomDiff = _geomDiffResultRepository.GetAllInComponent(compoPair.Id);
                foreach (var geomDiff in allGeomDiff)
                {
                    // Each side goes through the converters below, and the common property carries
                    // only its polygon info.
                    var geomDiffData = new PreviewData.GeomDiffResult()
                    {
                        ComponentPairFirstEnfid = compoPairData.FirstComponentEnfid,
                        GeomDiffType = geomDiff.GeomDiffType,
                        GeomDiffId = geomDiff.GeomDiffId,
                        FirstProperty = ConvertToGeometryDiffProperty(geomDiff.FirstProperty),
                        SecondProperty = ConvertToGeometryDiffProperty(geomDiff.SecondProperty),
                        CommonProperty = ConvertToGeometryDiffCommonProperty(geomDiff.CommonProperty)
                    };

                    data.GeomDiffResults ??= new List<PreviewData.GeomDiffResult>();
                    data.GeomDiffResults.Add(geomDiffData);
                }

                // export brepAttr result per component pair 
                var allBrepAttr = _brepAttrResultRepository.GetAllInComponent(compoPair.Id);
                foreach (var brepAttr in allBrepAttr)
                {
                    // Result is written as text so that CreateBrepAttrResult can parse it back by
                    // display name.
                    var brepAttrData = new PreviewData.BrepAttrResult()
                    {
                        ComponentPairFirstEnfid = compoPairData.FirstComponentEnfid,
                        BrepAttrType = brepAttr.BrepAttrType,
                        PropertyKey = brepAttr.PropertyKey,
                        ValueType = brepAttr.ValueType,
                        Result = brepAttr.Result.ToString(),
                        FirstProperty = ConvertToBrepAttrResultProperty(brepAttr.FirstProperty),
                        SecondProperty = ConvertToBrepAttrResultProperty(brepAttr.SecondProperty),
                    };

                    data.BrepAttrResults ??= new List<PreviewData.BrepAttrResult>();
                    data.BrepAttrResults.Add(brepAttrData);
                }
            }

            // export instance pair and results
            var allInstancePair = _instancePairRepository.GetAllPairInConfiguratorFile(configuratorFile.Id);
            // Instance pairs are not nested under component pairs. They are read for the whole
            // configurator file and identified by alias index on both sides.
            foreach (var instancePair in allInstancePair)
            {
                var instancePairData = new PreviewData.InstancePair();

                instancePairData.FirstInstanceAliasIndex = await GetInstanceAliasIndex((Guid)instancePair.FirstInstanceId);
                instancePairData.SecondInstanceAliasIndex = await GetInstanceAliasIndex((Guid)instancePair.SecondInstanceId);
                instancePairData.PropertyResults = new List<PreviewData.PropertyResult>();

                var instancePropertyResult = _instanceResultRepository.GetByInstancePair(instancePair.Id);
                // Instance property results are written with only Key and Result. No UsingEnf
                // value is exported for them.
                foreach (var propertyResult in instancePropertyResult.PropertyResults)
                {
                    var propertyResultData = new PreviewData.PropertyResult();

                    propertyResultData.Key = propertyResult.Key;
                    propertyResultData.Result = propertyResult.Result.ToString();

                    instancePairData.PropertyResults.Add(propertyResultData);
                }

                data.InstancePairs ??= new List<PreviewData.InstancePair>();
                data.InstancePairs.Add(instancePairData);
            }
        }

        /* Convert Geometry Diff Property only including information in Primary Properties (i.e. excluding relativePropertyDistance, relativePropertyDistanceValue) */
        private PreviewData.GeomDiffResultProperty ConvertToGeometryDiffProperty(Domain.Compare.GeomDiffResultAggregate.GeomDiffResultProperty property)
        {
            // A missing side stays null, and CreateGeomDiffResultProperty maps null back to null
            // on import. Each collection is copied into a new list with ToList, while null
            // collections stay null.
            if (property == null)
            {
                return null;
            }

            return new PreviewData.GeomDiffResultProperty()
            {
                Feature = property.Feature,
                MinDist = property.MinDist, // Measure
                MaxDist = property.MaxDist, // Measure + Code
                MaxDistCod = property.MaxDistCod?.ToList(), // Code
                MaxDistCodForDisplay = property.MaxDistCodForDisplay, // Code
                LocalMMBox = property.LocalMMBox?.ToList(), // Overlap
                RelatedEnfIds = property.RelatedEnfIds?.ToList(), // RelatedEnfIds
                RelatedCadIds = property.RelatedCadIds?.ToList(),
                DistancesToRelatedEnfId = property.DistancesToRelatedEnfId?.ToList(),
                FeatureNames = property.FeatureNames?.ToList(), // FeatureName
                NeighborFaceEnfIds = property.NeighborFaceEnfIds?.ToList(), // FeatureName
                NeighborEdgeEnfIds = property.NeighborEdgeEnfIds?.ToList(), // FeatureName
                RelevantVolumeEnfIds = property.RelevantVolumeEnfIds?.ToList(), // FeatureName
            };
        }

        private PreviewData.GeomDiffResultCommonProperty ConvertToGeometryDiffCommonProperty(Domain.Compare.GeomDiffResultAggregate.GeomDiffResultCommonProperty property)
        {
            // Null in, null out, matching CreateGeomDiffResultCommonProperty on import.
            if (property == null)
            {
                return null;
            }

            return new PreviewData.GeomDiffResultCommonProperty()
            {
                PolygonInfo = property.PolygonInfo,
            };
        }

        /* Convert Brepattr Result Property only including information in Primary Properties */
        private PreviewData.BrepAttrResultProperty ConvertToBrepAttrResultProperty(Domain.Compare.BrepAttrResultAggregate.BrepAttrResultProperty property)
        {
            // Null in, null out. Otherwise copies the values, the bounding box list and the
            // related enfids, each into a new list when present.
            if (property == null)
            {
                return null;
            }

            return new PreviewData.BrepAttrResultProperty()
            {
                Values = property.Values?.ToList(), // BrepAttrValue
                BoundingBox = property.BoundingBox?.ToList(), // BRepInfo
                RelatedEnfIds = property.RelatedEnfIds?.ToList(), // RelatedEnfIds
            };
        }
        #endregion

        #region Export Grouping
        /// <summary>
        /// Candidate pairs are stored as ids and written as enfids. They are looked up as
        /// components when ElementType is exactly "Component" and as elements otherwise, the same
        /// rule CreateGroupingResult applies on import.
        /// </summary>
        private async Task ExportGroupingResults(ConfiguratorFile configuratorFile, PreviewData.PreviewData data)
        {
            var groupingResults = _groupingResultRepository.GetAllInConfiguratorFile(configuratorFile.Id);
            foreach (var groupingResult in groupingResults)
            {
                var groupingResultData = new PreviewData.GroupingResult();
                data.GroupingResults ??= new List<PreviewData.GroupingResult>();
                data.GroupingResults.Add(groupingResultData);

                groupingResultData.ElementType = groupingResult.ElementType;
                groupingResultData.PropertyKey = groupingResult.PropertyKey;
                groupingResultData.CandidatePairs = new List<PreviewData.CandidatePair>();
                foreach (var candidatePair in groupingResult.CandidatePairs)
                {
                    var candidatePairData = new PreviewData.CandidatePair();
                    // This is an exact, case-sensitive comparison, so any other spelling goes
                    // through the element lookups.
                    if (groupingResult.ElementType == "Component")
                    {
                        candidatePairData.FirstEnfid = await GetComponentEnfId(candidatePair.FirstId);
                        candidatePairData.SecondEnfid = await GetComponentEnfId(candidatePair.SecondId);
                    }
                    else
                    {
                        candidatePairData.FirstEnfid = await GetElementEnfId(candidatePair.FirstId);
                        candidatePairData.SecondEnfid = await GetElementEnfId(candidatePair.SecondId);
                    }

                    groupingResultData.CandidatePairs.Add(candidatePairData);
                }
            }
        }
        #endregion

        #region Export Preference
        /// <summary>
        /// Maps IsEnabled to execution type text: enabled becomes "compare" and disabled becomes
        /// the NonCompareTypeString constant. CreateElementTypeSetting treats any text other than
        /// "compare" as disabled.
        /// </summary>
        private void ExportElementTypeSettings(Domain.ConfiguratorFileAggregate.ConfiguratorFile configuratorFile, PreviewData.PreviewData data)
        {
            var allElementTypeSettings = _elementTypeSettingRepository.GetAllInConfiguratorFile(configuratorFile.Id);

            foreach (var typeSetting in allElementTypeSettings)
            {
                PreviewData.ElementTypeSetting typeSettingData = new PreviewData.ElementTypeSetting();

                data.ElementTypeSettings ??= new List<PreviewData.ElementTypeSetting>();
                data.ElementTypeSettings.Add(typeSettingData);

                typeSettingData.ElementType = typeSetting.TypeKey;
                typeSettingData.ExecutionType = typeSetting.IsEnabled ? "compare" : PreviewData.ElementTypeSetting.NonCompareTypeString;
            }
        }

        /// <summary>
        /// Copies key and value pairs as they stand, one output entry per stored property.
        /// </summary>
        private void ExportExecutionProperties(Domain.ConfiguratorFileAggregate.ConfiguratorFile configuratorFile, PreviewData.PreviewData data)
        {
            var allExecutionProperty = _executionPropertyRepository.GetAllInConfiguratorFile(configuratorFile.Id);

            foreach (var property in allExecutionProperty)
            {
                PreviewData.ExecutionProperty propertyData = new PreviewData.ExecutionProperty();

                data.ExecutionProperties ??= new List<PreviewData.ExecutionProperty>();
                data.ExecutionProperties.Add(propertyData);

                propertyData.Key = property.Key;
                propertyData.Value = property.Value;
            }
        }

        /// <summary>
        /// Copies key, name and value. The order value set on import is not written, so a later
        /// import derives it again from list position.
        /// </summary>
        private void ExportValidationSettings(Domain.ConfiguratorFileAggregate.ConfiguratorFile configuratorFile, PreviewData.PreviewData data)
        {
            var allValidationSetting = _validationSettingRepository.GetAllInConfiguratorFile(configuratorFile.Id);

            foreach (var validationSetting in allValidationSetting)
            {
                PreviewData.ValidationSetting validationSettingData = new PreviewData.ValidationSetting();

                data.ValidationSettings ??= new List<PreviewData.ValidationSetting>();
                data.ValidationSettings.Add(validationSettingData);

                validationSettingData.Key = validationSetting.Key;
                validationSettingData.Name = validationSetting.Name;
                validationSettingData.Value = validationSetting.Value;
            }
        }
        #endregion

        /// <summary>
        /// Loads the component by id and returns its enfid. If the repository returns null, reading
        /// EnfId throws and Export returns null.
        /// </summary>
        private async ValueTask<string> GetComponentEnfId(Guid componentId)
        {
            var component = await _componentRepository.GetAsync(componentId);
            return component.EnfId;
        }

        /// <summary>
        /// Same lookup for elements. It also serves instance originals and element-based grouping
        /// candidates.
        /// </summary>
        private async ValueTask<string> GetElementEnfId(Guid elementId)
        {
            var element = await _elementRepository.GetAsync(elementId);
            return element.EnfId;
        }

        /// <summary>
        /// Instances are identified in the file by alias index rather than enfid, so this returns
        /// AliasIndex.
        /// </summary>
        private async ValueTask<int> GetInstanceAliasIndex(Guid instanceId)
        {
            var instance = await _instanceRepository.GetAsync(instanceId);

            return instance.AliasIndex;
        }
        #endregion

        #region Import
        /// <summary>
        /// Creates the model row, then its components, elements and instances in that order, since
        /// each stage finds the previous one in the cache. Instances are created parent-first,
        /// linked to their children once all exist, and inserted together at the end. The
        /// Components, Elements and Instances lists are read without null checks.
        /// </summary>
        private Model ImportModel(PreviewData.ModelData data, ImportCache cache, ImportCache.ModelSide modelSide)
        {
            var model = _modelRepository.Add(new Model(
                data.Model.CadFile,
                data.Model.CadId,
                data.Model.CadSize,
                data.Model.CadVersion,
                data.Model.ExecutedCadVersion)
            );

            // The Select is deferred, so CreateComponent and its cache entry run only when
            // BulkInsert enumerates the sequence. CreateElement finds owner components in the
            // cache, so components must be inserted first.
            _componentRepository.BulkInsert(data.Components.Select(
                x => this.CreateComponent(model, x, cache, modelSide)));

            // Each element finds its owner through OwnerComponent on the same side, which needs
            // the component insert above to have run.
            _elementRepository.BulkInsert(data.Elements.Select(
                x => this.CreateElement(x, cache, modelSide)));

            List<Instance> instances = new List<Instance>();
            data.Instances.ForEach(x =>
            {
                // Sorting by JSON order cannot guarantee that the parenting model will be created first. (#7901).
                // Create parent instance (if it exists) first and create the instance after that.
                this.CreateInstances(data.Instances, x, cache, modelSide, ref instances);
            });
            // Runs after every instance is cached, because a parent's child list can name
            // instances that appear later in the file.
            this.SetChildInstances(data.Instances, cache, modelSide);

            _instanceRepository.BulkInsert(instances);
            return model;
        }

        /// <summary>
        /// Registers the new component in the cache for its side, so elements, instances, pairs and
        /// grouping entries can find it by enfid.
        /// </summary>
        private Component CreateComponent(Model model, PreviewData.Component data, ImportCache cache, ImportCache.ModelSide modelSide)
        {
            // The component type is parsed by display name and the bounding box from its string
            // form, the reverse of what ExportModel writes.
            var component = new Component(model,
                Enumeration.FromDisplayName<ComponentType>(data.ComponentType),
                data.Name,
                data.Enfid,
                data.GeometryType,
                BoundingBox.Parse(data.BoundingBox)
            );

            cache.Cache(component, modelSide);
            return component;
        }

        /// <summary>
        /// Finds the owner component by OwnerComponent on the same side, then caches the element
        /// under its enfid for pairs, grouping entries and instance originals.
        /// </summary>
        private Element CreateElement(PreviewData.Element data, ImportCache cache, ImportCache.ModelSide modelSide)
        {
            var element = new Element(
                cache.GetCompnent(data.OwnerComponent, modelSide),
                data.Type,
                data.Name,
                data.Enfid,
                BoundingBox.Parse(data.BoundingBox),
                ReferencePlane.Parse(data.ReferencePlane),
                data.Properties.Select(x => new ElementProperty(x.Key, x.ValueType, x.Category, x.Value, x.DisplayValue))
                );

            cache.Cache(element, modelSide);
            return element;
        }

        /// <summary>
        /// Creates one instance after making sure its parent exists, recursing up the parent chain.
        /// The cache check at the top turns repeated visits into no-ops, so each alias index is
        /// created and added to instances once. For example, with file order [alias 5 whose parent
        /// is 2, alias 2], visiting 5 creates 2 and then 5, and the later visit to 2 returns at
        /// once.
        /// </summary>
        private void CreateInstances(List<PreviewData.Instance> allData, PreviewData.Instance data, ImportCache cache, ImportCache.ModelSide modelSide, ref List<Instance> instances)
        {
            var cached = cache.GetInstance(data.AliasIndex, modelSide);
            if (cached != null)
                return;

            // Create parent instance (if it exists) first.
            if (data.ParentInstanceAliasIndex != null)
            {
                // The parent is looked up by alias index in the same model's instance list and
                // created first if it is not cached yet.
                var parentData = allData.Find(x => x.AliasIndex == data.ParentInstanceAliasIndex);
                CreateInstances(allData, parentData, cache, modelSide, ref instances);
            };

            // By this point any parent is in the cache, so this lookup finds it. A top-level
            // instance gets a null parent.
            var parent = (data.ParentInstanceAliasIndex != null) ? cache.GetInstance((int)data.ParentInstanceAliasIndex, modelSide) : null;
            // OriginalInstanceEnfid names an element, so it is resolved through the element cache
            // on the same side.
            var originalInstance = data.OriginalInstanceEnfid != null ? cache.GetElement(data.OriginalInstanceEnfid, modelSide) : null;
            var instance = new Instance(
                cache.GetCompnent(data.OriginalComponentEnfid, modelSide),
                originalInstance,
                parent,
                data.AliasIndex,
                data.Enfid,
                BoundingBox.Parse(data.GlobalBoundingBox),
                InstanceMatrix.Parse(data.GlobalInstanceMatrix),
                data.Properties.Select(x => new InstanceProperty(x.Key, x.ValueType, x.Value, x.DisplayValue))
                );

            // Cached before being added to the list, so later recursive calls and
            // SetChildInstances find it.
            cache.Cache(instance, modelSide);

            instances.Add(instance);
        }

        /// <summary>
        /// Second pass over the instance data. For every entry with a non-empty child list, each
        /// child alias index is turned into its cached instance's Id and those ids are set on the
        /// parent. Entries with null or empty lists are left alone.
        /// </summary>
        private void SetChildInstances(List<PreviewData.Instance> allData, ImportCache cache, ImportCache.ModelSide modelSide)
        {
            allData.ForEach(data =>
            {
                if (data.ChildInstanceAliasIndexes != null && data.ChildInstanceAliasIndexes.Count > 0)
                {
                    var instance = cache.GetInstance(data.AliasIndex, modelSide);

                    var childIds = data.ChildInstanceAliasIndexes.Select(x => cache.GetInstance(x, modelSide).Id);
                    instance.SetChildInstanceIds(childIds);
                }
            });
        }

        /// <summary>
        /// Resolves each component with PullComponent on its own side and caches the pair under its
        /// first and second enfids, so later entries can find it from either side. A null Result in
        /// the file stays null.
        /// </summary>
        private ComponentPair CreateComponentPair(
            PreviewData.ComponentPair data,
            ConfiguratorFile configuratorFile,
            ImportCache cache)
        {
            var componentPair = new ComponentPair(
                configuratorFile,
                cache.PullComponent(data.FirstComponentEnfid, ImportCache.ModelSide.First),
                cache.PullComponent(data.SecondComponentEnfid, ImportCache.ModelSide.Second),
                data.Result != null ? Enumeration.FromDisplayName<Result>(data.Result) : null
            );

            cache.Cache(data.FirstComponentEnfid, data.SecondComponentEnfid, componentPair);

            return componentPair;
        }

        /// <summary>
        /// Builds a pair owned by the component pair cached under ComponentPairFirstEnfid, plus an
        /// ElementResult with one property result per file entry. A missing PropertyResults list
        /// gives a result with no properties.
        /// </summary>
        private (ElementPair elementPair, ElementResult elementResult) CreateElementPairAndResult(
            PreviewData.ElementPair data,
            ConfiguratorFile configuratorFile,
            ImportCache cache,
            bool regardUsingEnfAsCantCompare)
        {
            var elementPair = new ElementPair(
                cache.GetComponentPair(data.ComponentPairFirstEnfid),
                cache.PullElement(data.FirstElementEnfid, ImportCache.ModelSide.First),
                cache.PullElement(data.SecondElementEnfid, ImportCache.ModelSide.Second)
            );

            var propertyResults = data.PropertyResults ?? new List<PreviewData.PropertyResult>();
            var elementResult = new ElementResult(
                configuratorFile,
                elementPair,
                propertyResults.Select(x => new ElementPropertyResult(x.Key, this.GetResult(x, regardUsingEnfAsCantCompare), x.UsingEnf))
            );
            return (elementPair, elementResult);
        }

        /// <summary>
        /// UsingEnf and the caller's flag together force CantCompare; otherwise the stored text is
        /// parsed by display name. For example, UsingEnf true with the flag false keeps the file's
        /// result, and with the flag true it gives CantCompare whatever the file says.
        /// </summary>
        private Result GetResult(PreviewData.PropertyResult propertyResult, bool regardUsingEnfAsCantCompare)
        {
            if (propertyResult.UsingEnf && regardUsingEnfAsCantCompare)
                return Result.CantCompare;

            return Enumeration.FromDisplayName<Result>(propertyResult.Result);
        }

        /// <summary>
        /// Same shape as element pairs, but keyed by alias index on each side and without UsingEnf
        /// handling. Each property result's text is parsed directly by display name.
        /// </summary>
        private (InstancePair instancePair, InstanceResult instanceResult) CreateInstancePairAndResult(
            PreviewData.InstancePair data,
            ConfiguratorFile configuratorFile,
            ImportCache cache)
        {
            var instancePair = new InstancePair(
                configuratorFile,
                cache.PullInstance(data.FirstInstanceAliasIndex, ImportCache.ModelSide.First),
                cache.PullInstance(data.SecondInstanceAliasIndex, ImportCache.ModelSide.Second)
            );

            var propertyResult = data.PropertyResults ?? new List<PreviewData.PropertyResult>();
            var instanceResult = new InstanceResult(
                configuratorFile,
                instancePair,
                propertyResult.Select(x => new InstancePropertyResult(x.Key, Enumeration.FromDisplayName<Result>(x.Result)))
            );
            return (instancePair, instanceResult);
        }

        /// <summary>
        /// Handles elements whose owner component is paired on this side but which no file element
        /// pair used. The owning pair is found by first enfid for SourceOnly and by second enfid
        /// otherwise. Both element slots are filled by PullElement with the same enfid, one per
        /// side, and every property gets the given result with UsingEnf false.
        /// </summary>
        private void CollectUnpairedElements(
            PreviewData.ModelData modelData,
            ConfiguratorFile configuratorFile,
            HashSet<string> componentPairSideEnfids,
            HashSet<string> elementPairSideEnfids,
            List<ElementPair> elementPairs,
            List<ElementResult> elementResults,
            ImportCache cache,
            Result result)
        {
            modelData.Elements.ForEach(x =>
            {
                if (componentPairSideEnfids.Contains(x.OwnerComponent) && !elementPairSideEnfids.Contains(x.Enfid))
                {
                    var componentPair = (result == Result.SourceOnly)
                        ? cache.GetComponentPair(x.OwnerComponent)
                        : cache.GetComponentPairBySecondEnfId(x.OwnerComponent);
                    var elementPair = new ElementPair(
                        componentPair,
                        cache.PullElement(x.Enfid, ImportCache.ModelSide.First),
                        cache.PullElement(x.Enfid, ImportCache.ModelSide.Second)
                    );

                    var elementResult = new ElementResult(
                        configuratorFile,
                        elementPair,
                        x.Properties.Select(p => new ElementPropertyResult(p.Key, result, false))
                    );

                    elementPairs.Add(elementPair);
                    elementResults.Add(elementResult);
                }
            });
        }

        /// <summary>
        /// For each component missing from this side's pair set, adds a component pair with a null
        /// result. For every element it owns, it adds an element pair and a result whose properties
        /// all carry the given result. The whole element list is scanned once per unpaired
        /// component, and the new rows are appended to the caller's lists so later results and
        /// inserts include them.
        /// </summary>
        private void CollectUnpairedComponents(
            PreviewData.ModelData modelData,
            ConfiguratorFile configuratorFile,
            HashSet<string> componentPairSideEnfids,
            List<ComponentPair> componentPairs,
            List<ElementPair> elementPairs,
            List<ElementResult> elementResults,
            ImportCache cache,
            Result result)
        {
            modelData.Components.ForEach(x =>
            {
                if (!componentPairSideEnfids.Contains(x.Enfid))
                {
                    var componentPair = new ComponentPair(
                        configuratorFile,
                        cache.PullComponent(x.Enfid, ImportCache.ModelSide.First),
                        cache.PullComponent(x.Enfid, ImportCache.ModelSide.Second),
                        null
                    );

                    componentPairs.Add(componentPair);
                    modelData.Elements.ForEach(elem =>
                    {
                        if (elem.OwnerComponent == x.Enfid)
                        {
                            var elementPair = new ElementPair(
                                componentPair,
                                cache.PullElement(elem.Enfid, ImportCache.ModelSide.First),
                                cache.PullElement(elem.Enfid, ImportCache.ModelSide.Second)
                            );

                            var elementResult = new ElementResult(
                                configuratorFile,
                                elementPair,
                                elem.Properties.Select(t => new ElementPropertyResult(t.Key, result, false))
                            );

                            elementPairs.Add(elementPair);
                            elementResults.Add(elementResult);
                        }
                    });
                }
            });
        }

        /// <summary>
        /// Gives every instance whose alias index no file pair used on this side a pair of its own,
        /// filling both slots through PullInstance with that alias index. Its result carries the
        /// given value on each of the instance's properties.
        /// </summary>
        private void CollectUnpairedInstances(
           PreviewData.ModelData modelData,
           ConfiguratorFile configuratorFile,
           HashSet<int> instancePairSideAliasIndexes,
           List<InstancePair> instancePairs,
           List<InstanceResult> instanceResults,
           ImportCache cache,
           Result result)
        {
            modelData.Instances.ForEach(x =>
            {
                if (!instancePairSideAliasIndexes.Contains(x.AliasIndex))
                {
                    var instancePair = new InstancePair(
                        configuratorFile,
                        cache.PullInstance(x.AliasIndex, ImportCache.ModelSide.First),
                        cache.PullInstance(x.AliasIndex, ImportCache.ModelSide.Second)
                    );

                    var instanceResult = new InstanceResult(
                        configuratorFile,
                        instancePair,
                        x.Properties.Select(c => new InstancePropertyResult(c.Key, result))
                    );

                    instancePairs.Add(instancePair);

                    instanceResults.Add(instanceResult);
                }
            });
        }

        /// <summary>
        /// Finds the owning component pair by ComponentPairFirstEnfid and rebuilds each side and
        /// the common property. Absent properties stay null.
        /// </summary>
        private GeomDiffResult CreateGeomDiffResult(
        PreviewData.GeomDiffResult data,
        ConfiguratorFile configuratorFile,
        ImportCache cache)
        {
            return new GeomDiffResult(
                configuratorFile: configuratorFile,
                owner: cache.GetComponentPair(data.ComponentPairFirstEnfid),
                diffType: data.GeomDiffType,
                diffId: data.GeomDiffId,
                firstProperty: CreateGeomDiffResultProperty(data.FirstProperty),
                secondProperty: CreateGeomDiffResultProperty(data.SecondProperty),
                commonProperty: CreateGeomDiffResultCommonProperty(data.CommonProperty)
            );
        }

        /// <summary>
        /// Turns the coordinate list into a Point3D and the box list into a BoundingBox. The
        /// remaining lists are passed on as they come from the file.
        /// </summary>
        private GeomDiffResultProperty CreateGeomDiffResultProperty(
            PreviewData.GeomDiffResultProperty data)
        {
            if (data == null)
                return null;

            return new GeomDiffResultProperty(
                feature: data.Feature,
                minDist: data.MinDist,
                maxDist: data.MaxDist,
                maxDistCod: Point3D.ParseFromList(data.MaxDistCod),
                maxDistCodForDisplay: data.MaxDistCodForDisplay,
                localMMBox: BoundingBox.ParseFromList(data.LocalMMBox),
                relatedEnfIds: data.RelatedEnfIds,
                relatedCadIds: data.RelatedCadIds,
                distancesToRelatedEnfId: data.DistancesToRelatedEnfId,
                featureNames: data.FeatureNames,
                neighborFaceEnfIds: data.NeighborFaceEnfIds,
                neighborEdgeEnfIds: data.NeighborEdgeEnfIds,
                relevantVolumeEnfIds: data.RelevantVolumeEnfIds
                );
        }

        private GeomDiffResultCommonProperty CreateGeomDiffResultCommonProperty(PreviewData.GeomDiffResultCommonProperty data)
        {
            if (data == null)
                return null;

            return new GeomDiffResultCommonProperty(
                polygonInfo: data.PolygonInfo
            );
        }

        /// <summary>
        /// Finds the owner by ComponentPairFirstEnfid, as for geometry diffs, and parses the Result
        /// text by display name.
        /// </summary>
        private BrepAttrResult CreateBrepAttrResult(
            PreviewData.BrepAttrResult data,
            ConfiguratorFile configuratorFile,
            ImportCache cache)
        {
            return new BrepAttrResult(
                configuratorFile: configuratorFile,
                componentPair: cache.GetComponentPair(data.ComponentPairFirstEnfid),
                brepAttrType: data.BrepAttrType,
                propertyKey: data.PropertyKey,
                valueType: data.ValueType,
                result: Enumeration.FromDisplayName<Result>(data.Result),
                firstProperty: CreateBrepAttrResultProperty(data.FirstProperty),
                seccondProperty: CreateBrepAttrResultProperty(data.SecondProperty)
            );
        }

        /// <summary>
        /// Null in, null out. Otherwise the bounding box list is parsed and the values and related
        /// enfids are passed through.
        /// </summary>
        private BrepAttrResultProperty CreateBrepAttrResultProperty(
            PreviewData.BrepAttrResultProperty data)
        {
            if (data == null)
                return null;

            return new BrepAttrResultProperty(
                values: data.Values,
                boundingBox: BoundingBox.ParseFromList(data.BoundingBox),
                relatedEnfIds: data.RelatedEnfIds
                );
        }

        /// <summary>
        /// Picks the lookup by ElementType: exactly "Component" resolves candidate enfids as
        /// components, and anything else resolves them as elements. The first enfid is always
        /// looked up on the first side and the second on the second. The Select is deferred, so the
        /// lookups run when the candidate pairs are enumerated.
        /// </summary>
        private GroupingResult CreateGroupingResult(PreviewData.GroupingResult data, ConfiguratorFile configuratorFile, ImportCache cache)
        {
            IEnumerable<GroupingResultCandidatePair> candidatePairs;

            if (data.ElementType == "Component")
            {
                candidatePairs = data.CandidatePairs.Select(
                    x => new GroupingResultCandidatePair(
                        cache.GetCompnent(x.FirstEnfid, ImportCache.ModelSide.First).Id,
                        cache.GetCompnent(x.SecondEnfid, ImportCache.ModelSide.Second).Id));
            }
            else
            {
                candidatePairs = data.CandidatePairs.Select(
                    x => new GroupingResultCandidatePair(
                        cache.GetElement(x.FirstEnfid ,ImportCache.ModelSide.First).Id,
                        cache.GetElement(x.SecondEnfid, ImportCache.ModelSide.Second).Id));
            }

            return new GroupingResult(configuratorFile, data.ElementType, data.PropertyKey, candidatePairs);
        }

        private ElementTypeSetting CreateElementTypeSetting(PreviewData.ElementTypeSetting data, ConfiguratorFile configuratorFile)
        {
            // Only the exact, case-sensitive text "compare" enables the type. Any other value,
            // including null, disables it.
            bool isEnabled = (data.ExecutionType == "compare");

            return new ElementTypeSetting(configuratorFile, data.ElementType, isEnabled);
        }

        private ExecutionProperty CreateExecutionProperty(PreviewData.ExecutionProperty data, ConfiguratorFile configuratorFile)
        {
            return new ExecutionProperty(configuratorFile, data.Key, data.Value);
        }

        /// <summary>
        /// order is the setting's zero-based position in the file's ValidationSettings list,
        /// supplied by Import.
        /// </summary>
        private ValidationSetting CreateValidationSetting(PreviewData.ValidationSetting data, ConfiguratorFile configuratorFile, int order)
        {
            return new ValidationSetting(configuratorFile, data.Key, data.Name, data.Value, order);
        }
        #endregion
    }
}
