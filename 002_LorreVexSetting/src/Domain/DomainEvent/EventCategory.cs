/*
 * Fixed set of event categories with ids 1 to 8: one for drafts and one for each setting or filter
 * kind. Ids are written to the event header and to EventEntity.Category, and replay such as
 * ComparingSetting.PlayBackDomainEvent filters by category, so existing ids must not be
 * renumbered.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.DomainEvent
{
    public class EventCategory : Enumeration
    {
        protected EventCategory(int id, string name) : base(id, name)
        {
        }

        public static readonly EventCategory Draft = new(1, nameof(Draft));

        public static readonly EventCategory ElementTypeSetting = new(2, nameof(ElementTypeSetting));

        public static readonly EventCategory MappingSetting = new(3, nameof(MappingSetting));

        public static readonly EventCategory GroupingSetting = new(4, nameof(GroupingSetting));

        public static readonly EventCategory ComparingSetting = new(5, nameof(ComparingSetting));

        public static readonly EventCategory ElementExtractionSetting = new(6, nameof(ElementExtractionSetting));

        public static readonly EventCategory PropertyExtractionSetting = new(7, nameof(PropertyExtractionSetting));

        public static readonly EventCategory CategoryComparisonFilter = new(8, nameof(CategoryComparisonFilter));
    }
}
