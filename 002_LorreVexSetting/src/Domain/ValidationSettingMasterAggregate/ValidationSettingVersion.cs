using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ValidationSettingMasterAggregate;

/// <summary>
/// One published version of a master, tying the version number to the draft it came from and that
/// draft's revision.
/// </summary>
public class ValidationSettingVersion : Entity
{
    public Guid DraftId { get; private set; }

    /// <summary>
    /// Branched Version
    /// Servrial value of ValidationRuleMaster
    /// </summary>
    public int Version { get; private set; }

    /// <summary>
    /// Based Draft Revision
    /// </summary>
    public int Revision { get; private set; }

    protected ValidationSettingVersion()
    {
    }

    public ValidationSettingVersion(Guid draftId, int version, int revision)
    {
        DraftId = draftId;
        Version = version;
        Revision = revision;
    }
}
