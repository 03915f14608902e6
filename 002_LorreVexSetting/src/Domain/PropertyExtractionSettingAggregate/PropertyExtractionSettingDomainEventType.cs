/*
 * Event types for property extraction settings: Created with id 1 and Updated with id 2, written
 * into headers as EventTypeId.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.PropertyExtractionSettingAggregate
{
    public class PropertyExtractionSettingDomainEventType: Enumeration
    {
        public PropertyExtractionSettingDomainEventType(int id, string name)
            : base(id, name)
        {
        }

        public static PropertyExtractionSettingDomainEventType Created = new(1, nameof(Created));
        public static PropertyExtractionSettingDomainEventType Updated = new(2, nameof(Updated));
    }
}
