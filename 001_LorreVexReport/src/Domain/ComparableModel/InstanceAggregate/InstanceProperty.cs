/*
 * Holds one instance property (key, value type, raw value and display value) as a value object
 * with no category, so two of them built from the same four strings count as the same property.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
/// <summary>
/// Value object: one property of an instance. Unlike element properties it has no category.
/// </summary>
public class InstanceProperty
    : ValueObject
{
    public string Key { get; private set; }
    public string? ValueType { get; private set; }
    public string? Value { get; private set; }
    public string? DisplayValue { get; private set; }

    public InstanceProperty(string key, string valueType, string value, string displayValue)
    {
        this.Key = key;
        this.ValueType = valueType;
        this.Value = value;
        this.DisplayValue = displayValue;
    }

    /// <summary>
    /// Feeds the ValueObject base its values in this order; a property left out here plays no part
    /// in it.
    /// </summary>
    protected override IEnumerable<object?> GetAtomicValues()
    {
        yield return Key;
        yield return ValueType;
        yield return Value;
        yield return DisplayValue;
    }
}
