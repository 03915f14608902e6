using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.API.Application.CustomizeTable;

/// <summary>
/// Moves comparing settings (execution type, compare logic, tolerance and description) between
/// property rows and the validation setting.
/// </summary>
public class ComparingSettingHandler
{
    private readonly IComparingSettingRepository _repository;
    private readonly ISnapshotQueries _queries;
    private readonly LogicHandler _logicHandler;

    public ComparingSettingHandler(IComparingSettingRepository repository, ISnapshotQueries queries, LogicHandler logicHandler)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _queries = queries ?? throw new ArgumentNullException(nameof(queries));
        _logicHandler = logicHandler ?? throw new ArgumentNullException(nameof(logicHandler));
    }

    /// <summary>
    /// Fills comparing columns only for rows already noted for both element type and property.
    /// </summary>
    public async Task Write(WritingNote note)
    {
        var (_, modelDraftId, revision) = note.GetValidationSettingSearchInfo();
        var settings = await _queries.SearchComparingSettingSnapshot(modelDraftId, revision, null, null);
        foreach (var snapshot in settings)
        {
            if (note.ElementType.ContainsKey(snapshot.TypeKey) && note.ElementType[snapshot.TypeKey].Property.ContainsKey(snapshot.PropertyKey))
            {
                var record = note.ElementType[snapshot.TypeKey].Property[snapshot.PropertyKey].Record;
                record.ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType).Name;
                var serialized = await _logicHandler.Serialize(snapshot.Logic, true);
                record.CompareLogic = serialized.Logic;
                record.CompareTolerance = serialized.Tolerance;
                record.CompareDescription = serialized.Description;
            }
        }
    }

    /// <summary>
    /// Every property row gets a comparing setting; the execution type cell has already been turned
    /// into an ExecutionType name by the record's converter.
    /// </summary>
    public async Task<ComparingSetting> ReadAndSave(ReadingNote note, CustomizeTableRecord record)
    {
        var draft = note.DraftForValidationSetting;
        var property = note.FindProperty(record.ElementType, record.Property);
        var logic = await _logicHandler.Parse(note, LogicCategory.Compare, property.ValueType, record.CompareLogic, record.CompareTolerance);
        var executionType = Enumeration.FromDisplayName<ExecutionType>(record.ExecutionType);
        return _repository.Add(ComparingSetting.CreateNewOnImport(draft, record.ElementType, property, executionType, logic));
    }
}
