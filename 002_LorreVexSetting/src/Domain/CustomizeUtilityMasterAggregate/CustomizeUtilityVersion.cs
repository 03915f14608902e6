/*
 * One published version of a customization master, recording the draft that produced it, its
 * version number, and the draft revision when it was accepted.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate
{
    public class CustomizeUtilityVersion : Entity
    {
        public Guid DraftId { get; private set; }
        public int Version { get; private set; }
        public int Revision { get; private set; }

        protected CustomizeUtilityVersion()
        {
        }

        public CustomizeUtilityVersion(Guid draftId, int version, int revision)
        {
            DraftId = draftId;
            Version = version;
            Revision = revision;
        }
    }
}
