/*
 * Declares storage for ExecutionProperty records: lookup by Guid, single and bulk adds, and
 * listing the properties tied to one configurator file's Guid.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;

public interface IExecutionPropertyRepository : IRepository<ExecutionProperty>
{
    ValueTask<ExecutionProperty> GetAsync(Guid id);
    ExecutionProperty Add(ExecutionProperty executionProperty);
    void BulkInsert(IEnumerable<ExecutionProperty> executionPropertys);
    IEnumerable<ExecutionProperty> GetAllInConfiguratorFile(Guid configuratorFileId);
}
