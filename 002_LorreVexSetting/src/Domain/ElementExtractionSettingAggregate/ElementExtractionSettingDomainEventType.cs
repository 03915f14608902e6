/*
 * Event types for element extraction settings; each event passes its Id into the header as
 * EventTypeId, 1 for creation and 2 for update.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementExtractionSettingAggregate
{
    public class ElementExtractionSettingDomainEventType : Enumeration
    {
        public ElementExtractionSettingDomainEventType(int id, string name) : base(id, name)
        {
        }
        public static ElementExtractionSettingDomainEventType Created = new ElementExtractionSettingDomainEventType(1, nameof(Created));
        public static ElementExtractionSettingDomainEventType Updated = new ElementExtractionSettingDomainEventType(2, nameof(Updated));
    }
}
