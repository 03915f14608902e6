/*
 * Property is a string record of key, value type, category, value and display text. DeepEquals
 * matches all five fields with ordinal, case-sensitive string equality, and SortEx orders by Key;
 * the comparer lets LINQ SequenceEqual use that field-wise match.
 */
namespace LorreVex.Report.API.Application.PreviewData;

public class Property
{
    public string Key { get; set; }
    public string ValueType { get; set; }
    public string Category { get; set; }
    public string Value { get; set; }
    public string DisplayValue { get; set; }
}

public static class PropertyExtensions
{
    public static bool DeepEquals(this Property self, Property other)
    {
        return self.Key == other.Key
            && self.ValueType == other.ValueType
            && self.Category == other.Category
            && self.Value == other.Value
            && self.DisplayValue == other.DisplayValue;
    }

    /// <summary>
    /// OrderBy is stable, so entries that share a Key keep their input order: [b1, a, b2] sorts to
    /// [a, b1, b2], and [b2, b1] still differs from [b1, b2] after sorting.
    /// </summary>
    public static IOrderedEnumerable<Property> SortEx(this IEnumerable<Property> self)
    {
        return self.OrderBy(x => x.Key);
    }
}

internal class PropertyEqualityComparer : IEqualityComparer<Property>
{
    public bool Equals(Property left, Property right)
    {
        return left.DeepEquals(right);
    }

    public int GetHashCode(Property val)
    {
        return val.GetHashCode();
    }
}
