/*
 * PropertyResult pairs a Key with a Result string and a UsingEnf flag. DeepEquals requires all
 * three to match, SortEx orders by Key, and the comparer adapts DeepEquals for LINQ sequence
 * comparisons.
 */
namespace LorreVex.Report.API.Application.PreviewData;

public class PropertyResult
{
    public string Key { get; set; }
    public string Result { get; set; }
    public bool UsingEnf { get; set; }
}

public static class PropertyResultExtensions
{
    /// <summary>
    /// Two results with the same Key and Result but different UsingEnf flags count as unequal.
    /// </summary>
    public static bool DeepEquals(this PropertyResult self, PropertyResult other)
    {
        return self.Key == other.Key
            && self.Result == other.Result
            && self.UsingEnf == other.UsingEnf;
    }

    public static IOrderedEnumerable<PropertyResult> SortEx(this IEnumerable<PropertyResult> self)
    {
        return self.OrderBy(x => x.Key);
    }
}

internal class PropertyResultEqualityComparer : IEqualityComparer<PropertyResult>
{
    public bool Equals(PropertyResult left, PropertyResult right)
    {
        return left.DeepEquals(right);
    }

    public int GetHashCode(PropertyResult val)
    {
        return val.GetHashCode();
    }
}
