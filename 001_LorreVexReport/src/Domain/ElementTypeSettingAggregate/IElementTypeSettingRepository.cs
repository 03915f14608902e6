/*
 * Declares storage for ElementTypeSetting records: lookup by Guid, single and bulk adds, and
 * listing every setting tied to one configurator file's Guid.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ElementTypeSettingAggregate;

public interface IElementTypeSettingRepository : IRepository<ElementTypeSetting>
{
    ValueTask<ElementTypeSetting> GetAsync(Guid id);
    ElementTypeSetting Add(ElementTypeSetting elementTypeSetting);
    void BulkInsert(IEnumerable<ElementTypeSetting> elementTypeSettings);
    IEnumerable<ElementTypeSetting> GetAllInConfiguratorFile(Guid configuratorFileId);
}
