/*
 * ValidationSetting is a Key/Name/Value string triple used in PreviewData comparisons. DeepEquals
 * matches all three fields ordinally, and SortEx orders by Key. The comparer is built with an
 * ignoreOrder flag and hands it to DeepEquals, so it can be used with SequenceEqual.
 */
namespace LorreVex.Report.API.Application.PreviewData;

public class ValidationSetting
{
    public string Key { get; set; }
    public string Name { get; set; }
    public string Value { get; set; }
}

public static class ValidationSettingExtensions
{
    public static bool DeepEquals(
        this ValidationSetting self,
        ValidationSetting other,
        bool ignoreOrder = false)
    {
        return self.Key == other.Key
            && self.Name == other.Name
            && self.Value == other.Value;
    }

    /// <summary>
    /// Only Key sets the order, so settings with equal Keys but different Names stay in their input
    /// order.
    /// </summary>
    public static IOrderedEnumerable<ValidationSetting> SortEx(this IEnumerable<ValidationSetting> self)
    {
        return self.OrderBy(x => x.Key);
    }
}

internal class ValidationSettingEqualityComparer : IEqualityComparer<ValidationSetting>
{
    /// <summary>
    /// Fixed at construction and passed on to every DeepEquals call this comparer makes.
    /// </summary>
    private bool _ignoreOrder;

    public ValidationSettingEqualityComparer(
        bool ignoreOrder = false)
    {
        _ignoreOrder = ignoreOrder;
    }

    public bool Equals(ValidationSetting left, ValidationSetting right)
    {
        return left.DeepEquals(right, _ignoreOrder);
    }

    public int GetHashCode(ValidationSetting val)
    {
        return val.GetHashCode();
    }
}
