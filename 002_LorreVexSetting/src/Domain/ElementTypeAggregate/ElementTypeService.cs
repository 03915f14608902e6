/*
 * Answers whether an element type exists by fetching it by key from the repository and checking
 * the result for null.
 */
namespace LorreVex.Setting.Domain.ElementTypeAggregate;

public class ElementTypeService
{
    private readonly IElementTypeRepository _typeRepository;
    
    public ElementTypeService(IElementTypeRepository typeRepository)
    {
        _typeRepository = typeRepository ?? throw new ArgumentNullException(nameof(typeRepository));
    }

    public async Task<bool> TypeExists(string key)
    {
        var type = await _typeRepository.GetByKeyAsync(key);
        return type != null;
    }
}
