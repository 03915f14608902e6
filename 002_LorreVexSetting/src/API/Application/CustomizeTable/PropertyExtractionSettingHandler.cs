/*
 * Moves property extraction settings between customize table records and the repository, once for
 * each model side. Write fills SourceProperty for the first side and TargetProperty for the
 * second, on rows already noted in a WritingNote. ReadAndSave parses the matching column through
 * LogicHandler with the ExtractProperty category. It adds the result to that side's extraction
 * draft.
 */
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;

namespace LorreVex.Setting.API.Application.CustomizeTable;

public class PropertyExtractionSettingHandler
{
    private readonly IPropertyExtractionSettingRepository _repository;
    private readonly ISnapshotQueries _queries;
    private readonly LogicHandler _logicHandler;

    public PropertyExtractionSettingHandler(IPropertyExtractionSettingRepository repository, ISnapshotQueries queries, LogicHandler logicHandler)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _queries = queries ?? throw new ArgumentNullException(nameof(queries));
        _logicHandler = logicHandler ?? throw new ArgumentNullException(nameof(logicHandler));
    }

    public async Task Write(WritingNote note, ModelSide side)
    {
        var (_, modelDraftId, revision) = note.GetExtractionSettingSearchInfo(side);
        var settings = await _queries.SearchPropertyExtractionSettingSnapshot(modelDraftId, revision, null, null);
        foreach (var snapshot in settings)
        {
            // Only snapshots whose element type and property both exist as noted rows are written.
            // The rest are dropped.
            if (note.ElementType.ContainsKey(snapshot.TypeKey) && note.ElementType[snapshot.TypeKey].Property.ContainsKey(snapshot.PropertyKey))
            {
                var record = note.ElementType[snapshot.TypeKey].Property[snapshot.PropertyKey].Record;
                // The tolerance is separated and not written, because these rows keep only the
                // logic text.
                var serialized = await _logicHandler.Serialize(snapshot.Logic, true);
                if (side == ModelSide.First)
                {
                    record.SourceProperty = serialized?.Logic;
                }
                else
                {
                    record.TargetProperty = serialized?.Logic;
                }
            }
        }
    }

    public async Task<PropertyExtractionSetting> ReadAndSave(ReadingNote note, CustomizeTableRecord record, ModelSide side)
    {
        var draft = side == ModelSide.First ? note.DraftForFirstModelExtractionSetting : note.DraftForSecondModelExtractionSetting;
        var property = note.FindProperty(record.ElementType, record.Property);
        // No tolerance is passed, so a blank cell always yields the default setting rather than an
        // overridden default logic.
        var logic = await _logicHandler.Parse(note, LogicCategory.ExtractProperty, property.ValueType, side == ModelSide.First ? record.SourceProperty : record.TargetProperty);

        return _repository.Add(PropertyExtractionSetting.CreateNewOnImport(draft, record.ElementType, property, logic));
    }
}
