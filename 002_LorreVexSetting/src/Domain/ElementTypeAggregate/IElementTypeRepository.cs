/*
 * Declares storage for ElementType records looked up by a string key, with listing all types, an
 * int next-index query and a Clear operation.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate
{
    public interface IElementTypeRepository : IRepository<ElementType>
    {
        ElementType Add(ElementType type);
        void Update(ElementType type);
        Task<ElementType> GetByKeyAsync(string key);
        Task<IEnumerable<ElementType>> GetAll();
        Task<int> GetNextIndexAsync();

        void Clear();
    }
}
