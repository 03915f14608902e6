/*
 * Declares storage for ValidationSetting records: lookup by Guid, single and bulk adds, and
 * listing the settings tied to one configurator file's Guid.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Information.ValidationSettingAggregate;

public interface IValidationSettingRepository : IRepository<ValidationSetting>
{
    ValueTask<ValidationSetting> GetAsync(Guid id);
    ValidationSetting Add(ValidationSetting validationSetting);
    void BulkInsert(IEnumerable<ValidationSetting> validationSettings);
    IEnumerable<ValidationSetting> GetAllInConfiguratorFile(Guid configuratorFileId);
}
