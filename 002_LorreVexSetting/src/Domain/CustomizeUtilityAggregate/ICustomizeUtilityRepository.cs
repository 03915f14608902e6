/*
 * Declares add, update and lookup for CustomizeUtility aggregates. Find takes only a draft id and
 * returns a Task, unlike the ValueTask lookups of the setting repositories.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CustomizeUtilityAggregate
{
    public interface ICustomizeUtilityRepository : IRepository<CustomizeUtility>
    {
        CustomizeUtility Add(CustomizeUtility customizeUtility);
        Task<CustomizeUtility> Find(Guid draftId);
        void Update(CustomizeUtility setting);
    }
}
