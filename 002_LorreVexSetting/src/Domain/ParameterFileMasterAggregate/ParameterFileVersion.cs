/*
 * A version entry recording which draft produced a version number and at which revision.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ParameterFileMasterAggregate;

public class ParameterFileVersion: Entity
{
    public Guid DraftId { get; private set; }
    public int Version { get; private set; }
    public int Revision { get; private set; }

    protected ParameterFileVersion()
    {
    }

    public ParameterFileVersion(Guid draftId, int version, int revision)
    {
        DraftId = draftId;
        Version = version;
        Revision = revision;
    }
}
