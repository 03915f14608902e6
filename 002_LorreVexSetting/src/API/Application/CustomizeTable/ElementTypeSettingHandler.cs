/*
 * Moves each element type's execution type between the validation-setting draft and the customize
 * table. ReadAndSave turns the row's execution-type display name into an ExecutionType and adds a
 * new element type setting under the validation draft. Write loads the type-setting snapshots for
 * the validation draft and revision, then writes each execution type's name into the row of a type
 * already present in the note.
 */
using System;
using System.Threading.Tasks;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.API.Application.CustomizeTable {
    public class ElementTypeSettingHandler {
        private readonly IElementTypeSettingRepository _repository;
        private readonly ISnapshotQueries _queries;

        public ElementTypeSettingHandler(IElementTypeSettingRepository repository, ISnapshotQueries queries) {
            _repository = repository ?? throw new ArgumentNullException(nameof(repository));
            _queries = queries ?? throw new ArgumentNullException(nameof(queries));
        }

        public void ReadAndSave(ReadingNote note, CustomizeTableRecord record) {
            var executionType = Enumeration.FromDisplayName<ExecutionType>(record.ExecutionType);
            _repository.Add(ElementTypeSetting.CreateNewOnImport(note.DraftForValidationSetting, record.ElementType, executionType));
        }

        public async Task Write(WritingNote note) {
            var (_, modelDraftId, revision) = note.GetValidationSettingSearchInfo();
            var typeSettings = await _queries.SearchElementTypeSettingSnapshot(modelDraftId, revision, null);
            foreach (var ts in typeSettings) {
                if (note.ElementType.ContainsKey(ts.TypeKey)) {
                    // The snapshot stores the enumeration value, while the row stores its name, so
                    // it is converted with FromValue.
                    note.ElementType[ts.TypeKey].Record.ExecutionType = Enumeration.FromValue<ExecutionType>(ts.ExecutionType).Name;
                }
            }
        }
    }
}
