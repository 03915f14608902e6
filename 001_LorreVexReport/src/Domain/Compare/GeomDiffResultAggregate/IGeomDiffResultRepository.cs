/*
 * Declares the storage contract for GeomDiffResult records: fetch one by Guid, add one,
 * bulk-insert many, and list those belonging to a component pair.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;

public interface IGeomDiffResultRepository : IRepository<GeomDiffResult>
{
    ValueTask<GeomDiffResult> GetAsync(Guid id);
    GeomDiffResult Add(GeomDiffResult geomDiffResult);
    void BulkInsert(IEnumerable<GeomDiffResult> geomDiffResults);
    IEnumerable<GeomDiffResult> GetAllInComponent(Guid componentPairId);
}
