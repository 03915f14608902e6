/*
 * Moves element-extraction settings for one model side between the setting store and
 * customize-table rows. Write loads the extraction-setting snapshots for that side's draft and
 * revision, serializes each snapshot's extraction logic and display-name logic through
 * LogicHandler, and copies the results into the row of the matching element type. ReadAndSave goes
 * the other way: it picks the side's draft, parses the same two columns back into logic, and adds
 * a new extraction setting to the repository. The side decides the columns used, source for the
 * first model and target for the second.
 */
using System;
using System.Threading.Tasks;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.API.Application.CustomizeTable {
    public class ElementTypeExtractionSettingHandler {
        private readonly IElementExtractionSettingRepository _repository;
        private readonly ISnapshotQueries _queries;
        private readonly LogicHandler _logicHandler;

        public ElementTypeExtractionSettingHandler(IElementExtractionSettingRepository repository, ISnapshotQueries queries,
            LogicHandler logicHandler) {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _queries = queries ?? throw new ArgumentNullException(nameof(queries));
            _logicHandler = logicHandler ?? throw new ArgumentNullException(nameof(logicHandler));
        }

        public async Task Write(WritingNote note, ModelSide side) {
            // Only the model draft id and revision are used for the lookup; the first tuple
            // element is discarded.
            var (_, modelDraftId, draftRevision) = note.GetExtractionSettingSearchInfo(side);

            var extractionSettings = await _queries.SearchElementExtractionSettingSnapshot(modelDraftId, draftRevision, null);
            foreach (var es in extractionSettings) {
                // Snapshots whose type key has no entry in the note are skipped, so only types
                // already collected for export get logic columns.
                if (note.ElementType.ContainsKey(es.TypeKey)) {
                    var elementType = note.ElementType[es.TypeKey];
                    // Both logics are serialized with the two flags false, so no tolerance is
                    // produced for these columns; the null-conditional access below leaves a
                    // column null when serialization returns null.
                    var serializedElementsLogic = await _logicHandler.Serialize(es.ExtractionLogic, false, false);
                    var serializedPropertyLogic = await _logicHandler.Serialize(es.DisplayNameLogic, false, false);

                    // Any side other than First writes the target columns.
                    if (side == ModelSide.First) {
                        elementType.Record.SourceElements = serializedElementsLogic?.Logic;
                        elementType.Record.SourceProperty = serializedPropertyLogic?.Logic;
                    } else {
                        elementType.Record.TargetElements = serializedElementsLogic?.Logic;
                        elementType.Record.TargetProperty = serializedPropertyLogic?.Logic;
                    }
                }
            }
        }

        public async Task<ElementExtractionSetting> ReadAndSave(ReadingNote note, CustomizeTableRecord record, ModelSide side) {
            var draft = side == ModelSide.First ? note.DraftForFirstModelExtractionSetting : note.DraftForSecondModelExtractionSetting;

            // The elements logic is parsed as ExtractElements with ValueType.Any, while the
            // property logic is parsed as ExtractProperty and must produce a String.
            var extractionLogic =
                await _logicHandler.Parse(note, LogicCategory.ExtractElements, ValueType.Any,
                    side == ModelSide.First ? record.SourceElements : record.TargetElements);
            var propertyLogic =
                await _logicHandler.Parse(note, LogicCategory.ExtractProperty, ValueType.String,
                    side == ModelSide.First ? record.SourceProperty : record.TargetProperty);
            // The new setting is tied to the side's draft and the row's element type, and the
            // repository's returned entity is handed back to the caller.
            return _repository.Add(ElementExtractionSetting.CreateNewOnImport(draft, record.ElementType, extractionLogic, propertyLogic));
        }
    }
}
