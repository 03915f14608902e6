/*
 * Lists the draft event types; each event class passes its Id (1 Created, 2 StateChanged, 3
 * RevisionAdded) into its header as the event type id.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.DraftAggregate
{
    public class DraftDomainEventType : Enumeration
    {
        public DraftDomainEventType(int id, string name) : base(id, name)
        {
        }

        public static DraftDomainEventType Created = new DraftDomainEventType(1, nameof(Created));
        public static DraftDomainEventType StateChanged = new DraftDomainEventType(2, nameof(StateChanged));
        public static DraftDomainEventType RevisionAdded = new DraftDomainEventType(3, nameof(RevisionAdded));
    }
}
