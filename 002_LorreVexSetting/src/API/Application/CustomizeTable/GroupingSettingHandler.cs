/*
 * Converts grouping settings for element-type properties between the validation-setting draft and
 * the customize-table columns for mapping filter, grouping and comparing logic with their
 * tolerances, and sort logic for each model. Write loads the grouping snapshots and keeps those
 * whose type and property rows exist in the note. It marks enabled ones in the mapping filter,
 * then fills the logic columns either from a simple grouping logic template with the snapshot's
 * parameter values, or from the snapshot's own advanced logic. ReadAndSave reverses this for one
 * row: it skips rows with no grouping data, parses four logics against the property's value type,
 * and adds a GroupingSetting built with the domain service.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.API.Application.CustomizeTable {
    public class GroupingSettingHandler {
        private readonly IGroupingSettingRepository _groupingSettingRepository;
        private readonly ISimpleGroupingLogicRepository _simpleLogicRepository;
        private readonly ILogicRepository _logicRepository;
        private readonly ISnapshotQueries _queries;
        private readonly ConfigurationDomainService _domainService;
        private readonly LogicHandler _logicHandler;

        public GroupingSettingHandler(IGroupingSettingRepository groupingSettingRepository,
            ISimpleGroupingLogicRepository simpleGroupingLogicRepository,
            ILogicRepository logicRepository,
            ISnapshotQueries queries,
            ConfigurationDomainService domainService,
            LogicHandler logicHandler) {
            _groupingSettingRepository =
                groupingSettingRepository ?? throw new ArgumentNullException(nameof(groupingSettingRepository));
            _simpleLogicRepository = simpleGroupingLogicRepository ?? throw new ArgumentNullException(nameof(simpleGroupingLogicRepository));
            _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
            _queries = queries ?? throw new ArgumentNullException(nameof(queries));
            _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));
            _logicHandler = logicHandler ?? throw new ArgumentNullException(nameof(logicHandler));
        }

        public async Task Write(WritingNote note) {
            var (_, modelDraftId, revision) = note.GetValidationSettingSearchInfo();
            var groupingSettings = await _queries.SearchGroupingSettingSnapshot(modelDraftId, revision, null, null);
            foreach (var gs in groupingSettings) {
                // A snapshot is written only when both its type and its property already have rows
                // in the note.
                if (note.ElementType.ContainsKey(gs.TypeKey) && note.ElementType[gs.TypeKey].Property.ContainsKey(gs.PropertyKey)) {
                    var record = note.ElementType[gs.TypeKey].Property[gs.PropertyKey].Record;
                    // A disabled setting leaves MappingFilter unset, which on import is read as
                    // disabled.
                    if (gs.IsEnabled) {
                        record.MappingFilter = 1;
                    }

                    // Modes other than Simple and Advanced write only the mapping filter.
                    if (gs.Mode == GroupingLogicSettingMode.Simple.Id) {
                        await WriteSimpleLogic(record, gs);
                    } else if (gs.Mode == GroupingLogicSettingMode.Advanced.Id) {
                        await WriteGroupingLogic(record, gs);
                        await WriteGroupingComparingLogic(record, gs);
                        await WriteSortLogicForFirstModel(record, gs);
                        await WriteSortLogicForSecondModel(record, gs);
                    }
                }
            }
        }

        /// <summary>
        /// Simple mode keeps a reference to a shared template plus parameter values, so the four
        /// logics are rebuilt from the template instead of taken from the snapshot. SimpleLogicId
        /// is read with .Value, so a simple-mode snapshot is expected to carry one; when no
        /// template is found the logic columns are left as they were.
        /// </summary>
        private async Task WriteSimpleLogic(CustomizeTableRecord record, GroupingSetting.Snapshot snapshot) {
            var simpleLogic = await _simpleLogicRepository.GetAsync(snapshot.SimpleLogicId.Value);
            if (simpleLogic == null) {
                return;
            }

            var groupingLogic = await _logicRepository.GetAsync(simpleLogic.GroupingLogicId);
            var groupingComparingLogic = await _logicRepository.GetAsync(simpleLogic.GroupingComparingLogicId);
            var sortLogicForFirstModel = await _logicRepository.GetAsync(simpleLogic.SortLogicIdForFirstModel);
            var sortLogicForSecondModel = await _logicRepository.GetAsync(simpleLogic.SortLogicIdForSecondModel);

            // Creating one list per GroupingLogicType up front means every lookup by logic type
            // below finds a key, even one that receives no parameters.
            var parameters = Enumeration.GetAll<GroupingLogicType>()
                .ToDictionary(x => x, x => new System.Collections.Generic.List<(string Name, string Value)>());
            
            // Each template parameter may feed several target logics. Its value comes from the
            // snapshot parameter whose Name equals the template parameter's DisplayName. For
            // example, a parameter P mapped to Grouping and Compare with snapshot value "0.5" adds
            // (its ParameterName, "0.5") to both lists, and a parameter with no snapshot match
            // adds nothing.
            foreach (var p in simpleLogic.Parameters) {
                foreach (var t in p.MappingTarget) {
                    var s = snapshot.SimpleLogicParameters.FirstOrDefault(x => x.Name == p.DisplayName);
                    if (s != null) {
                        parameters[t.TargetLogic].Add((t.ParameterName, s.Value));
                    }
                }
            }

            // for grouping
            var groupingSerializedData = groupingLogic.Serialize(parameters[GroupingLogicType.Grouping], true, true);
            // Grouping and comparing logic are serialized with both flags true and supply a
            // tolerance column, while the sort logics below use false and fill only the logic
            // column.
            record.FilterGroupingLogic = groupingSerializedData.Logic;
            record.FilterGroupingTolerance = groupingSerializedData.Tolerance;

            // for grouping comparing
            var comparingSerializedData = groupingComparingLogic.Serialize(parameters[GroupingLogicType.Compare], true, true);
            record.FilterCompareLogic = comparingSerializedData.Logic;
            record.FilterCompareTolerance = comparingSerializedData.Tolerance;

            // for sort
            var sortLogicSerializedDataSource = sortLogicForFirstModel.Serialize(parameters[GroupingLogicType.SortForFirstModel], false, false);
            // The first model's sort logic goes to the source column and the second model's to the
            // target column, matching the side naming used elsewhere in the table.
            record.FilterSortLogicSource = sortLogicSerializedDataSource.Logic;

            var sortLogicSerializedDataTarget = sortLogicForSecondModel.Serialize(parameters[GroupingLogicType.SortForSecondModel], false, false);
            record.FilterSortLogicTarget = sortLogicSerializedDataTarget.Logic;
        }

        /// <summary>
        /// The advanced-mode writers serialize the logic stored on the snapshot itself through
        /// LogicHandler, with the same flag choices as simple mode.
        /// </summary>
        private async Task WriteGroupingLogic(CustomizeTableRecord record, GroupingSetting.Snapshot snapshot) {
            var groupingLogic = await _logicHandler.Serialize(snapshot.GroupingLogic, true, true);
            record.FilterGroupingLogic = groupingLogic.Logic;
            record.FilterGroupingTolerance = groupingLogic.Tolerance;
        }

        private async Task WriteGroupingComparingLogic(CustomizeTableRecord record, GroupingSetting.Snapshot snapshot) {
            var groupingComparingLogic = await _logicHandler.Serialize(snapshot.GroupingComparingLogic, true, true);
            record.FilterCompareLogic = groupingComparingLogic.Logic;
            record.FilterCompareTolerance = groupingComparingLogic.Tolerance;
        }

        private async Task WriteSortLogicForFirstModel(CustomizeTableRecord record, GroupingSetting.Snapshot snapshot) {
            var sortLogicForFirstModel = await _logicHandler.Serialize(snapshot.SortLogicForFirstModel, false, false);
            record.FilterSortLogicSource = sortLogicForFirstModel.Logic;
        }

        /// <summary>
        /// Writes the second model's sort logic to the target column.
        /// </summary>
        private async Task WriteSortLogicForSecondModel(CustomizeTableRecord record, GroupingSetting.Snapshot snapshot) {
            var sortLogicForSecondModel = await _logicHandler.Serialize(snapshot.SortLogicForSecondModel, false, false);
            record.FilterSortLogicTarget = sortLogicForSecondModel.Logic;
        }

        public async Task<GroupingSetting> ReadAndSave(ReadingNote note, CustomizeTableRecord record) {
            // When all seven grouping columns are empty or null, the row carries no grouping
            // setting, and null is returned with nothing added.
            if (string.IsNullOrEmpty(record.FilterSortLogicSource) &&
                string.IsNullOrEmpty(record.FilterSortLogicTarget) &&
                string.IsNullOrEmpty(record.FilterGroupingLogic) &&
                string.IsNullOrEmpty(record.FilterCompareLogic) &&
                record.MappingFilter == null &&
                record.FilterGroupingTolerance == null &&
                record.FilterCompareTolerance == null) {
                return null;
            }

            // Only a positive MappingFilter enables the setting; 0 or a negative value still
            // creates a setting, but a disabled one.
            var isEnabled = record.MappingFilter != null && record.MappingFilter > 0;
            var draft = note.DraftForValidationSetting;
            // The property is resolved from the note, and its value type governs how all four
            // logics are parsed.
            var property = note.FindProperty(record.ElementType, record.Property);
            var groupingLogicData = await ParseGroupingLogic(note, record, property);
            var groupingComparingLogicData = await ParseGroupingComparingLogic(note, record, property);
            var sortLogicDataForFirstModel = await ParseSortLogicForFirstModel(note, record, property);
            var sortLogicDataForSecondModel = await ParseSortLogicForSecondModel(note, record, property);

            // The factory is awaited and takes the domain service, and the repository's returned
            // entity is what the caller receives.
            return _groupingSettingRepository.Add(await GroupingSetting.CreateNewOnImport(draft, record.ElementType, property,
                isEnabled, groupingLogicData, groupingComparingLogicData, sortLogicDataForFirstModel, sortLogicDataForSecondModel,
                _domainService));
        }

        /// <summary>
        /// Both grouping and grouping-comparing logic are parsed under LogicCategory.Compare, each
        /// with its own tolerance column.
        /// </summary>
        private async Task<ILogicSettingData> ParseGroupingLogic(ReadingNote note, CustomizeTableRecord record, Property property) {
            return await _logicHandler.Parse(note, LogicCategory.Compare, property.ValueType, record.FilterGroupingLogic,
                record.FilterGroupingTolerance);
        }

        private async Task<ILogicSettingData> ParseGroupingComparingLogic(ReadingNote note, CustomizeTableRecord record,
            Property property) {
            return await _logicHandler.Parse(note, LogicCategory.Compare, property.ValueType, record.FilterCompareLogic,
                record.FilterCompareTolerance);
        }

        /// <summary>
        /// Sort logics are parsed under LogicCategory.Sort without a tolerance, one from the source
        /// column and one from the target column.
        /// </summary>
        private async Task<ILogicSettingData> ParseSortLogicForFirstModel(ReadingNote note, CustomizeTableRecord record,
            Property property) {
            return await _logicHandler.Parse(note, LogicCategory.Sort, property.ValueType, record.FilterSortLogicSource);
        }

        private async Task<ILogicSettingData> ParseSortLogicForSecondModel(ReadingNote note, CustomizeTableRecord record,
            Property property) {
            return await _logicHandler.Parse(note, LogicCategory.Sort, property.ValueType, record.FilterSortLogicTarget);
        }
    }
}
