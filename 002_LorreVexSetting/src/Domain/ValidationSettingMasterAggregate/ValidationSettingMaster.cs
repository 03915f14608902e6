/*
 * Master record of a validation setting, holding numbered versions that each point to a fixed
 * draft. CreateNewDraft branches a draft from a version, and TryAddNewVersion accepts a draft back
 * only when it is fixed, belongs to this master, and was based on the current latest version. The
 * new version is then base + 1, so versions grow one at a time and a draft based on an older
 * version is refused.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ValidationSettingMasterAggregate;

public class ValidationSettingMaster : Entity, IAggregateRoot
{
    private readonly List<ValidationSettingVersion> _versions;

    /// <summary>
    /// Asfalis Version
    /// </summary>
    public string AsfalisVersion { get; private set; }

    /// <summary>
    /// First Model Cad ID
    /// </summary>
    public string FirstModelCadId { get; private set; }

    /// <summary>
    /// Second Model Cad ID
    /// </summary>
    public string SecondModelCadId { get; private set; }

    /// <summary>
    /// Display Name
    /// </summary>
    public string Name { get; private set; }

    /// <summary>
    /// Comment
    /// </summary>
    public string Comment { get; private set; }

    /// <summary>
    /// Latest Version
    /// </summary>
    public int Version => Versions.Select(x => x.Version).DefaultIfEmpty().Max();

    public IReadOnlyCollection<ValidationSettingVersion> Versions => _versions;

    protected ValidationSettingMaster()
    {
        Id = Guid.NewGuid();
        _versions = new List<ValidationSettingVersion>();
    }

    public ValidationSettingMaster(
        string asfalisVersion,
        string firstModelCadId,
        string secondModelCadId,
        string name,
        string comment)
        : this()
    {
        AsfalisVersion = asfalisVersion;
        FirstModelCadId = firstModelCadId;
        SecondModelCadId = secondModelCadId;
        Name = name;
        Comment = comment;
    }

    // Create branched draft
    public Draft CreateNewDraft(int? baseVersion = null)
    {
        // The requested base is clamped to the latest version: with a latest version of 3, asking
        // for 5 gives 3, and null gives int.MaxValue and so also 3. A master with no versions
        // gives 0.
        return new Draft(Id, Math.Min(Version, baseVersion ?? int.MaxValue));
    }

    public bool TryAddNewVersion(Draft draft)
    {
        if (!draft.Fixed)
        {
            return false;
        }

        if (Id != draft.MasterId)
        {
            return false;
        }

        // If another draft became version 4 after this one branched from 3, Version is 4 and this
        // draft is refused.
        if (Version != draft.BaseVersion)
        {
            return false;
        }

        _versions.Add(new ValidationSettingVersion(draft.Id, draft.BaseVersion + 1, draft.Revision));
        return true;
    }

    public ValidationSettingVersion GetLatestVersion()
    {
        // Returns null when there are no versions, since FirstOrDefault finds nothing.
        return Versions.FirstOrDefault(x => x.Version == Version);
    }
}
