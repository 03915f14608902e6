/*
 * Wraps a property key string as a value object whose only atomic component is that string.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate;

public class PropertyKey : ValueObject
{
    public string Value { get; private set; }

    /// <summary>
    /// True only for exact, case-sensitive matches against the keys in PropertiesDependOnEnf.
    /// </summary>
    public bool DependOnEnf => PropertiesDependOnEnf.Contains(Value);

    public PropertyKey(string key)
    {
        Value = key;
    }

    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return Value;
    }
    
    private static readonly HashSet<string> PropertiesDependOnEnf = new()
    {
        "polyline",
        "related_elements"
    };
}
