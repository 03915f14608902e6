/*
 * Collects what is needed to write a customize table. Rows are grouped by element type, with a
 * type-level record and per-property records, each kept with its row index. The note also keeps
 * the validation master and draft and one extraction master and draft per model side. The setting
 * handlers call the search-info methods and fill the noted records in place. GetMetadata builds
 * the "Internal" rows for the version and the template name. The matching Note overloads must run
 * before the search-info methods, which dereference the stored master and draft.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;

namespace LorreVex.Setting.API.Application.CustomizeTable;

public class WritingNote
{
    private readonly Dictionary<string, ElementTypeNote> _elementTypeRecords;
    public IReadOnlyDictionary<string, ElementTypeNote> ElementType => _elementTypeRecords;

    public WritingNote()
    {
        _elementTypeRecords = new Dictionary<string, ElementTypeNote>();
    }

    public void Note(CustomizeTableRecord record, int index)
    {
        // A row without an element type is rejected before anything is grouped.
        if (string.IsNullOrWhiteSpace(record.ElementType))
        {
            throw new ArgumentException("ElementType is required");
        }

        if (!_elementTypeRecords.ContainsKey(record.ElementType))
        {
            _elementTypeRecords[record.ElementType] = new ElementTypeNote();
        }

        // A row with no property is the type-level row. A repeated row for the same type or
        // property overwrites the earlier one.
        if (string.IsNullOrWhiteSpace(record.Property))
        {
            _elementTypeRecords[record.ElementType].SetRecord(record, index);
        }
        else
        {
            _elementTypeRecords[record.ElementType].AddPropertyRecord(record, index);
        }
    }
    
    /// <summary>
    /// Each tuple stays default, with a null master, until its Note overload is called.
    /// </summary>
    private (ValidationSettingMaster master, Draft draft, int? revision) _validation;
    private (ExtractionSettingMaster master, Draft draft, int? revision) _extraction1;
    private (ExtractionSettingMaster master, Draft draft, int? revision) _extraction2;

    public void Note(ValidationSettingMaster master, Draft draft, int? revision = default)
    {
        // The draft must belong to the given master, so its MasterId has to equal the master's Id.
        if (master.Id != draft.MasterId)
        {
            throw new ArgumentException("MasterId does not matched");
        }
        
        this._validation = (master, draft, revision);
    }

    public void Note(ModelSide side, ExtractionSettingMaster master, Draft draft, int? revision = default)
    {
        if (master.Id != draft.MasterId)
        {
            throw new ArgumentException("MasterId does not matched");
        }

        if (side == ModelSide.First)
        {
            this._extraction1 = (master, draft, revision);
        }
        else
        {
            this._extraction2 = (master, draft, revision);
        }
    }

    public (Guid masterDataId, Guid modelDraftId, int? revision) GetValidationSettingSearchInfo() => (this._validation.master.Id, this._validation.draft.Id, this._validation.revision);
    /// <summary>
    /// The side must have been noted first, or master is null here.
    /// </summary>
    public (Guid masterDataId, Guid modelDraftId, int? revision) GetExtractionSettingSearchInfo(ModelSide side)
    {
        var (master, draft, revision) = (side == ModelSide.First) ? this._extraction1 : this._extraction2;
        return (master.Id, draft.Id, revision);
    }

    public IEnumerable<CustomizeTableRecord> GetMetadata()
    {
        var records = new List<CustomizeTableRecord>();

        var versions = new List<Version>();
        // Version strings are compared as System.Version after any "EX" is removed in any case. So
        // "EX1.10" outranks "EX1.9", and the highest version is written back with an "EX" prefix.
        if (this._validation.master != null && !string.IsNullOrWhiteSpace(this._validation.master.AsfalisVersion))
        {
            versions.Add(new Version(this._validation.master.AsfalisVersion.Replace("EX", "", StringComparison.CurrentCultureIgnoreCase)));
        }

        if (this._extraction1.master != null && !string.IsNullOrWhiteSpace(this._extraction1.master.AsfalisVersion))
        {
            versions.Add(new Version(this._extraction1.master.AsfalisVersion.Replace("EX", "", StringComparison.CurrentCultureIgnoreCase)));
        }

        if (this._extraction2.master != null && !string.IsNullOrWhiteSpace(this._extraction2.master.AsfalisVersion))
        {
            versions.Add(new Version(this._extraction2.master.AsfalisVersion.Replace("EX", "", StringComparison.CurrentCultureIgnoreCase)));
        }

        if (versions.Any())
        {
            records.Add(new CustomizeTableRecord { ElementType = "Internal", Property = "version", ResourceId = "EX" + versions.Max(x => x).ToString() });
        }

        // The template name is "A_B" only when both CAD ids are set and equal the first and second
        // extraction masters' CadIds, for example "X" and "Y" give "X_Y". Every other case gives
        // "default".
        if (!string.IsNullOrWhiteSpace(this._validation.master?.FirstModelCadId) && !string.IsNullOrWhiteSpace(this._validation.master?.SecondModelCadId))
        {
            if (this._validation.master?.FirstModelCadId == this._extraction1.master?.CadId && this._validation.master?.SecondModelCadId == this._extraction2.master?.CadId)
            {
                records.Add(new CustomizeTableRecord { ElementType = "Internal", Property = "template_name", ResourceId = this._validation.master.FirstModelCadId + "_" + this._validation.master.SecondModelCadId });
            }
            else
            {
                records.Add(new CustomizeTableRecord { ElementType = "Internal", Property = "template_name", ResourceId = "default" });
            }
        }
        else
        {
            records.Add(new CustomizeTableRecord { ElementType = "Internal", Property = "template_name", ResourceId = "default" });
        }

        return records;
    }
}

/// <summary>
/// Holds one element type's type-level row and its property rows keyed by property name. Record
/// stays null when the table has no type-level row for that type.
/// </summary>
public class ElementTypeNote
{
    private readonly Dictionary<string, PropertyNote> _propertyRecords;
    public int Index { get; private set; }
    public CustomizeTableRecord Record { get; private set; }
    public IReadOnlyDictionary<string, PropertyNote> Property => _propertyRecords;
    public ElementTypeNote()
    {
        this._propertyRecords = new Dictionary<string, PropertyNote>();
    }

    public void SetRecord(CustomizeTableRecord record, int index)
    {
        this.Record = record;
        this.Index = index;
    }

    public void AddPropertyRecord(CustomizeTableRecord record, int index)
    {
        this._propertyRecords[record.Property] = new PropertyNote(record, index);
    }
}

/// <summary>
/// Pairs a property row with its row index.
/// </summary>
public class PropertyNote
{
    public CustomizeTableRecord Record { get; private set; }
    public int Index { get; private set; }

    public PropertyNote(CustomizeTableRecord record, int index)
    {
        this.Record = record;
        this.Index = index;
    }
}
