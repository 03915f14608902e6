/*
 * Declares add, update and lookup by Guid for CustomizeUtilityMaster aggregates on top of the
 * shared IRepository contract.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;

public interface ICustomizeUtilityMasterRepository : IRepository<CustomizeUtilityMaster>
{
    CustomizeUtilityMaster Add(CustomizeUtilityMaster master);
    ValueTask<CustomizeUtilityMaster> GetAsync(Guid id);
    void Update(CustomizeUtilityMaster master);
}
