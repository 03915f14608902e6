/*
 * Repository contract for Element with lookup by id, single and bulk insertion, and listing by
 * component id.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ElementAggregate;

public interface IElementRepository : IRepository<Element>
{
    ValueTask<Element> GetAsync(Guid id);

    Element Add(Element element);

    void BulkInsert(IEnumerable<Element> elements);

    IEnumerable<Element> GetAllInComponent(Guid compoId);
}
