/*
 * Declares persistence for CategoryComparisonFilter aggregates within a draft, with add, update
 * and an undo/redo entry point.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CategoryComparisonFilterAggregate
{
    public interface ICategoryComparisonFilterRepository : IRepository<CategoryComparisonFilter>
    {
        CategoryComparisonFilter Add(CategoryComparisonFilter setting);
        ValueTask<CategoryComparisonFilter> Find(Guid draftId, string typeKey, string category);
        /// <summary>
        /// This overload finds a filter by a single uniqueKey instead of the typeKey and category
        /// pair.
        /// </summary>
        ValueTask<CategoryComparisonFilter> Find(Guid draftId, string uniqueKey);
        void Update(CategoryComparisonFilter setting);
        void UndoRedo(CategoryComparisonFilter setting, EventEntity eventEntity, int revision);
    }
}
