/*
 * Defines the four mapping-setting event types as an Enumeration, ids 1 to 4. Each event class
 * writes its type's id into its header as EventTypeId.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public class MappingSettingDomainEventType: Enumeration
    {
        public MappingSettingDomainEventType(int id, string name)
            : base(id, name)
        {
        }

        /// <summary>
        /// Ids must stay distinct across the four entries, since the id is the only type marker an
        /// event header carries.
        /// </summary>
        public static MappingSettingDomainEventType Created = new(1, nameof(Created));
        public static MappingSettingDomainEventType Updated = new(2, nameof(Updated));
        public static MappingSettingDomainEventType Enabled = new(3, nameof(Enabled));
        public static MappingSettingDomainEventType Disabled = new(4, nameof(Disabled));
    }
}
