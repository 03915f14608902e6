/*
 * Models an element type as an aggregate root holding its key, descriptive strings, an ordering
 * index and an owned list of properties. Properties are added only through AddProperty, which
 * rejects a duplicate key and assigns the next index. HasProperty and FindProperty look properties
 * up by the exact string of their key.
 */
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate;

public class ElementType : Entity, IAggregateRoot
{
    /// <summary>
    /// Created empty by the protected constructor, which the public one chains to, so it is never
    /// null; within this class only AddProperty appends to it.
    /// </summary>
    private readonly List<Property> _properties;

    public TypeKey Key { get; private set; }

    public string ResourceId { get; private set; }

    public string Supported { get; private set; }

    public string JamaEqv { get; private set; }

    public int Index { get; private set; }

    public IReadOnlyCollection<Property> Properties => _properties;

    protected ElementType()
    {
        _properties = new();
    }

    public ElementType(TypeKey key, string resourceId, string supported, string jamaEqv, int index) : this()
    {
        Key = key;
        ResourceId = resourceId;
        Supported = supported;
        JamaEqv = jamaEqv;
        Index = index;
    }

    public bool HasProperty(string propertyKey)
    {
        return Properties.Any(x => x.Key.Value == propertyKey);
    }
    
    public Property AddProperty(string propertyKey, ValueType valueType, string category,
                                string resourceId, string supported, string description,
                                string jamaEqv)
    {
        var property = Properties.FirstOrDefault(x => x.Key.Value == propertyKey);
        if (property != null)
        {
            throw new SettingDomainException($"Property is already exist (Property: {propertyKey})");
        }
        
        // The new index is one past the current maximum, so an empty list gives 1 and indexes 1, 2
        // and 5 give 6; gaps are never refilled.
        var maxIndex = Properties.Select(x => x.Index).DefaultIfEmpty(0).Max() + 1;
        _properties.Add(new Property(new PropertyKey(propertyKey), valueType, category, resourceId, supported, description, jamaEqv, maxIndex));

        return _properties.Last();
    }

    public Property FindProperty(string key)
    {
        return Properties.FirstOrDefault(x => x.Key.Value == key);
    }
}
