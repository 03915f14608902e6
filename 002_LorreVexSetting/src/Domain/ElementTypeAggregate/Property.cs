/*
 * Child entity of an element type describing one property: its key, value type, category,
 * descriptive strings and ordering index. All are set by the public constructor, and no member of
 * this class changes them afterwards.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate;

public class Property : Entity
{
    public PropertyKey Key { get; private set; }
    public ValueType ValueType { get; private set; }
    public string Category { get; private set; }
    public string ResourceId { get; private set; }
    public string Supported { get; private set; }
    public string JamaEqv { get; private set; }
    public string Description { get; private set; }
    /// <summary>
    /// ElementType.AddProperty assigns this as one past the highest existing index, starting at 1.
    /// </summary>
    public int Index { get; private set; }

    protected Property()
    {
    }

    public Property(PropertyKey key, ValueType valueType,
        string category, string resourceId,
        string supported, string description,
        string jamaEqv, int index)
    {
        Key = key;
        ValueType = valueType;
        Category = category;
        ResourceId = resourceId;
        Supported = supported;
        Description = description;
        JamaEqv = jamaEqv;
        Index = index;
    }
}
