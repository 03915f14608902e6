/*
 * Declares add, update and ValueTask lookup by Guid for ValidationSettingMaster aggregates,
 * extending the shared IRepository contract.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ValidationSettingMasterAggregate
{
    public interface IValidationSettingMasterRepository : IRepository<ValidationSettingMaster>
    {
        ValidationSettingMaster Add(ValidationSettingMaster master);
        ValueTask<ValidationSettingMaster> GetAsync(Guid id);
        void Update(ValidationSettingMaster master);
    }
}
