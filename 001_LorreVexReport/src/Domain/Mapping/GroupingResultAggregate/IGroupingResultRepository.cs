/*
 * Declares storage for GroupingResult records: lookup by Guid, single and bulk adds, and listing
 * the results tied to one configurator file's Guid.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Mapping.GroupingResultAggregate;

public interface IGroupingResultRepository : IRepository<GroupingResult>
{
    ValueTask<GroupingResult> GetAsync(Guid id);
    GroupingResult Add(GroupingResult groupingResult);
    void BulkInsert(IEnumerable<GroupingResult> groupingResults);
    IEnumerable<GroupingResult> GetAllInConfiguratorFile(Guid configuratorFileId);
}
