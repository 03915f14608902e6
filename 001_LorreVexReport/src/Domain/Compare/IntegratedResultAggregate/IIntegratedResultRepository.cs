/*
 * Declares storage for IntegratedResult records, offering only lookup by Guid, a single add and a
 * bulk insert, with no filtered queries.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.IntegratedResultAggregate;

public interface IIntegratedResultRepository : IRepository<IntegratedResult>
{
    ValueTask<IntegratedResult> GetAsync(Guid id);
    IntegratedResult Add(IntegratedResult result);
    void BulkInsert(IEnumerable<IntegratedResult> results);
}
