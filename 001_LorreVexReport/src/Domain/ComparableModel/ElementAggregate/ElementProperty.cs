/*
 * Value object for one property of an element, holding its key, value type, category, raw value
 * and display value as strings, any of which except the key may be null.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ElementAggregate;
/// <summary>
/// Value object: one property of an element, with its raw and display values.
/// </summary>
public class ElementProperty
    : ValueObject
{
    public string Key { get; private set; }
    public string? ValueType { get; private set; }
    public string? Category { get; private set; }
    public string? Value { get; private set; }
    public string? DisplayValue { get; private set; }

    public ElementProperty(string key, string valueType, string category, string value, string displayValue)
    {
        this.Key = key;
        this.ValueType = valueType;
        this.Category = category;
        this.Value = value;
        this.DisplayValue = displayValue;
    }

    /// <summary>
    /// Yields all five strings, nulls included, so two properties with the same key but a different
    /// display value give different atomic values.
    /// </summary>
    protected override IEnumerable<object?> GetAtomicValues()
    {
        yield return Key;
        yield return ValueType;
        yield return Category;
        yield return Value;
        yield return DisplayValue;
    }
}
