/*
 * Enumeration of the filter's event kinds: Created has id 1 and Updated has id 2, and these ids
 * are what event headers and records carry.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CategoryComparisonFilterAggregate
{
    public class CategoryComparisonFilterDomainEventType : Enumeration
    {
        public static CategoryComparisonFilterDomainEventType Created = new(1, nameof(Created));
        public static CategoryComparisonFilterDomainEventType Updated = new(2, nameof(Updated));

        public CategoryComparisonFilterDomainEventType(int id, string name) : base(id, name)
        {
        }
    }
}
