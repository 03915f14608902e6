/*
 * Records one committed version of an extraction setting master: its version number, the draft it
 * came from and that draft's revision, all set at construction.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;

public class ExtractionSettingVersion : Entity
{
    public int Version { get; private set; }
    public int Revision { get; private set; }
    public Guid DraftId { get; private set; }
    
    protected ExtractionSettingVersion()
    {
    }
    
    public ExtractionSettingVersion(Guid draftId, int version, int revision)
    {
        DraftId = draftId;
        Version = version;
        Revision = revision;
    }
}
