/*
 * Moves mapping settings between customize table records and the repository. Write fills the
 * mapping logic, tolerance and weight columns of rows already noted in a WritingNote, using the
 * saved snapshots of the noted validation draft. ReadAndSave parses one record's logic through
 * LogicHandler and its weight text. It then adds a new mapping setting to the validation draft.
 * ToMappingWeight and ParseMappingWeight are inverse text formats for the enabled, mandatory and
 * weight trio.
 */
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using System.Globalization;
using System.Text.RegularExpressions;

namespace LorreVex.Setting.API.Application.CustomizeTable;

public class MappingSettingHandler
{
    private readonly IMappingSettingRepository _repository;
    private readonly ISnapshotQueries _queries;
    private readonly LogicHandler _logicHandler;

    public MappingSettingHandler(IMappingSettingRepository repository, ISnapshotQueries queries, LogicHandler logicHandler)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _queries = queries ?? throw new ArgumentNullException(nameof(queries));
        _logicHandler = logicHandler ?? throw new ArgumentNullException(nameof(logicHandler));
    }

    public async Task Write(WritingNote note)
    {
        var (_, modelDraftId, revision) = note.GetValidationSettingSearchInfo();
        var settings = await _queries.SearchMappingSettingSnapshot(modelDraftId, revision, null, null);
        foreach (var snapshot in settings)
        {
            // Snapshots for element types or properties that were never noted as rows are skipped,
            // so only existing rows are filled.
            if (note.ElementType.ContainsKey(snapshot.TypeKey) && note.ElementType[snapshot.TypeKey].Property.ContainsKey(snapshot.PropertyKey))
            {
                var record = note.ElementType[snapshot.TypeKey].Property[snapshot.PropertyKey].Record;
                // Passing true keeps the tolerance out of the logic text so it can go into its own
                // MappingTolerance column.
                var serialized = await _logicHandler.Serialize(snapshot.Logic, true);
                record.MappingLogic = serialized.Logic;
                record.MappingTolerance = serialized.Tolerance;
                record.MappingWeight = this.ToMappingWeight(snapshot);
            }
        }
    }

    /// <summary>
    /// Disabled gives an empty cell. Non-mandatory 2.5 gives "2.5", mandatory with zero weight
    /// gives "must", and mandatory 2.5 gives "must 2.5". Each of these parses back to the same
    /// trio.
    /// </summary>
    private string ToMappingWeight(MappingSetting.Snapshot snapthot)
    {
        if (!snapthot.IsEnabled)
        {
            return string.Empty;
        }
        else if (!snapthot.Mandatory)
        {
            return snapthot.Weight.ToString(CultureInfo.InvariantCulture);
        }
        else if (snapthot.Weight == MappingWeight.Zero.Value)
        {
            return "must";
        }
        else
        {
            return $"must {snapthot.Weight.ToString(CultureInfo.InvariantCulture)}";
        }
    }

    public async Task<MappingSetting> ReadAndSave(ReadingNote note, CustomizeTableRecord record)
    {
        // A row whose three mapping cells are all empty creates nothing and returns null.
        if (string.IsNullOrWhiteSpace(record.MappingLogic) && string.IsNullOrWhiteSpace(record.MappingWeight) && record.MappingTolerance == null)
        {
            return null;
        }
        else
        {
            var draft = note.DraftForValidationSetting;
            var property = note.FindProperty(record.ElementType, record.Property);
            // Tolerance comes from its own column, so Parse can apply it to the default logic even
            // when the logic cell is blank.
            var logic = await _logicHandler.Parse(note, LogicCategory.Score, property.ValueType, record.MappingLogic, record.MappingTolerance);
            ParseMappingWeight(record.MappingWeight, out MappingWeight mappingWeight, out bool mandatory, out bool isEnabled);
            return _repository.Add(MappingSetting.CreateNewOnImport(draft, record.ElementType, property, mappingWeight, mandatory, isEnabled, logic));
        }
    }

    private void ParseMappingWeight(string mappingWeight, out MappingWeight weight, out bool mandatory, out bool isEnabled)
    {
        /*
         
         must 3.3  -> IsEnabled = true, Mandatory = true, Weight = 3.3
         must      -> IsEnabled = true, Mandatory = true, Weight = 0
         3.3       -> IsEnabled = true, Mandatory = false, Weight = 3.3
         null      -> IsEnabled = false, Mandatory = false, Weight = Default

         */

        var expr = @"^(?<mustOrValue>(must|\d+(\.\d+)?))(\s+(?<value>\d+(\.\d+)?))?";

        // The pattern is anchored only at the start, so trailing text is ignored. For example,
        // "3.3 4" gives weight 3.3, and the second number is not read because the first token is
        // not "must".
        var regex = new Regex(expr);
        var match = regex.Match(mappingWeight ?? string.Empty);
        if (match.Success)
        {
            isEnabled = true;
            mandatory = match.Groups["mustOrValue"].Value.Equals("must", StringComparison.CurrentCultureIgnoreCase);
            // A mandatory weight reads the second number and a plain weight reads the first. The
            // invariant culture keeps "." as the decimal separator.
            if (decimal.TryParse(mandatory ? match.Groups["value"].Value : match.Groups["mustOrValue"].Value, NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d))
            {
                weight = new MappingWeight(d);
            }
            else
            {
                // "must" with no number leaves the value group empty, so parsing fails and the
                // weight falls back to Zero.
                weight = mandatory ? MappingWeight.Zero : MappingWeight.Default;
            }
        }
        else
        {
            isEnabled = false;
            mandatory = false;
            weight = MappingWeight.Default;
        }
    }
}
