/*
 * Event type ids for comparing setting events. Each id is written to the header's EventTypeId, so
 * each number identifies one kind of stored event and must stay fixed.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    public class ComparingSettingDomainEventType : Enumeration
    {
        public ComparingSettingDomainEventType(int id, string name) : base(id, name)
        {
        }

        public static ComparingSettingDomainEventType Created = new(1, nameof(Created));

        public static ComparingSettingDomainEventType Updated = new(2, nameof(Updated));

        public static ComparingSettingDomainEventType Enabled = new(3, nameof(Enabled));

        public static ComparingSettingDomainEventType Disabled = new(4, nameof(Disabled));
    }
}
