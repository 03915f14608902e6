/*
 * Repository contract for BrepAttrResult; GetAllInComponent takes a component pair id, not a
 * single component id.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;

public interface IBrepAttrResultRepository : IRepository<BrepAttrResult>
{
    ValueTask<BrepAttrResult> GetAsync(Guid id);

    BrepAttrResult Add(BrepAttrResult brepAttrResult);

    void BulkInsert(IEnumerable<BrepAttrResult> brepAttrResults);

    IEnumerable<BrepAttrResult> GetAllInComponent(Guid componentPairId);
}
