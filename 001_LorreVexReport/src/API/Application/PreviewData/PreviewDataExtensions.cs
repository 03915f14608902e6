/*
 * Compares two PreviewData objects structurally. DeepEquals checks each part in a fixed order and
 * returns false at the first mismatch: both models, component, element and instance pairs,
 * geometry-diff and B-rep attribute results, grouping results, element type settings, execution
 * properties, then validation settings. With ignoreOrder, each list goes through its SortEx before
 * SequenceEqual, so differences in order alone disappear; without it, position matters. Four
 * collections pass through private helpers that treat null and empty as equal, and the rest are
 * compared directly.
 */
namespace LorreVex.Report.API.Application.PreviewData;

public static class PreviewDataExtensions
{
    /// <summary>
    /// Neither self nor other is checked for null before their members are read. ignoreOrder is
    /// forwarded to both model comparisons and to every element comparer except the component-pair
    /// one.
    /// </summary>
    public static bool DeepEquals(this PreviewData self, PreviewData other, bool ignoreOrder = false)
    {
        if (!self.FirstModel.DeepEquals(other.FirstModel, ignoreOrder))
        {
            return false;
        }

        if (!self.SecondModel.DeepEquals(other.SecondModel, ignoreOrder))
        {
            return false;
        }

        // Example with ignoreOrder true: pairs [X, Y] and [Y, X] are sorted by SortEx into one
        // order and compare equal. With false, X is compared with Y first, and the method returns
        // false if they differ. ComponentPairEqualityComparer is built without the flag.
        if (ignoreOrder
            ? !self.ComponentPairs.SortEx().SequenceEqual(
                other.ComponentPairs.SortEx(),
                new ComponentPairEqualityComparer())
            : !self.ComponentPairs.SequenceEqual(
                other.ComponentPairs,
                new ComponentPairEqualityComparer()))
        {
            return false;
        }

        if (ignoreOrder
            ? !self.ElementPairs.SortEx().SequenceEqual(
                other.ElementPairs.SortEx(),
                new ElementPairEqualityComparer(ignoreOrder))
            : !self.ElementPairs.SequenceEqual(
                other.ElementPairs,
                new ElementPairEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        if (ignoreOrder
            ? !self.InstancePairs.SortEx().SequenceEqual(
                other.InstancePairs.SortEx(),
                new InstancePairEqualityComparer(ignoreOrder))
            : !self.InstancePairs.SequenceEqual(
                other.InstancePairs,
                new InstancePairEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        if (!IsSameGeomDiffResult(self.GeomDiffResults, other.GeomDiffResults, ignoreOrder))
        {
            return false;
        }

        if (!IsSameBrepAttrResult(self.BrepAttrResults, other.BrepAttrResults, ignoreOrder))
        {
            return false;
        }

        // Unlike the four collections handled by the helpers, this list and the pair lists above
        // get no null-or-empty check.
        if (ignoreOrder
            ? !self.GroupingResults.SortEx().SequenceEqual(
                other.GroupingResults.SortEx(),
                new GroupingResultEqualityComparer(ignoreOrder))
            : !self.GroupingResults.SequenceEqual(
                other.GroupingResults,
                new GroupingResultEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        if (ignoreOrder
            ? !self.ElementTypeSettings.SortEx().SequenceEqual(
                other.ElementTypeSettings.SortEx(),
                new ElementTypeSettingEqualityComparer(ignoreOrder))
            : !self.ElementTypeSettings.SequenceEqual(
                other.ElementTypeSettings,
                new ElementTypeSettingEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        if (!IsSameExecutionProperty(self.ExecutionProperties, other.ExecutionProperties, ignoreOrder))
        {
            return false;
        }

        if (!IsSameValidationSetting(self.ValidationSettings, other.ValidationSettings, ignoreOrder))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Compares geometry-diff results and treats null and empty as the same. Otherwise it delegates
    /// to SequenceEqual with GeometryDiffEqualityComparer, sorting both sides first when
    /// ignoreOrder is set. The three helpers below follow the same steps for their own types.
    /// </summary>
    private static bool IsSameGeomDiffResult(
        IEnumerable<GeomDiffResult> left,
        IEnumerable<GeomDiffResult> right,
        bool ignoreOrder)
    {
        // Cases: both null or empty gives true. Left null with right [r] gives false at the next
        // check. Left [] with right [r] reaches SequenceEqual, which fails on the length. Left [l]
        // with right null gives false at the next check.
        if (left is null || left.Count() == 0)
        {
            if (right is null || right.Count() == 0)
            {
                return true;
            }
        }

        // Reached only when at least one side has items, so a null on either side here means the
        // lists differ.
        if (left is null || right is null)
        {
            return false;
        }

        if (ignoreOrder
            ? !left.SortEx().SequenceEqual(
                right.SortEx(),
                new GeometryDiffEqualityComparer(ignoreOrder))
            : !left.SequenceEqual(
                right,
                new GeometryDiffEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same null/empty rules as IsSameGeomDiffResult, using BrepAttrEqualityComparer.
    /// </summary>
    private static bool IsSameBrepAttrResult(
        IEnumerable<BrepAttrResult> left,
        IEnumerable<BrepAttrResult> right,
        bool ignoreOrder)
    {
        if (left is null || left.Count() == 0)
        {
            if (right is null || right.Count() == 0)
            {
                return true;
            }
        }

        if (left is null || right is null)
        {
            return false;
        }

        if (ignoreOrder
            ? !left.SortEx().SequenceEqual(
                right.SortEx(),
                new BrepAttrEqualityComparer(ignoreOrder))
            : !left.SequenceEqual(
                right,
                new BrepAttrEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same null/empty rules as IsSameGeomDiffResult, using ExecutionPropertyEqualityComparer.
    /// </summary>
    private static bool IsSameExecutionProperty(
        IEnumerable<ExecutionProperty> left,
        IEnumerable<ExecutionProperty> right,
        bool ignoreOrder)
    {
        if (left is null || left.Count() == 0)
        {
            if (right is null || right.Count() == 0)
            {
                return true;
            }
        }

        if (left is null || right is null)
        {
            return false;
        }

        if (ignoreOrder
            ? !left.SortEx().SequenceEqual(
                right.SortEx(),
                new ExecutionPropertyEqualityComparer(ignoreOrder))
            : !left.SequenceEqual(
                right,
                new ExecutionPropertyEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Same null/empty rules as IsSameGeomDiffResult, using ValidationSettingEqualityComparer.
    /// </summary>
    private static bool IsSameValidationSetting(
        IEnumerable<ValidationSetting> left,
        IEnumerable<ValidationSetting> right,
        bool ignoreOrder)
    {
        if (left is null || left.Count() == 0)
        {
            if (right is null || right.Count() == 0)
            {
                return true;
            }
        }

        if (left is null || right is null)
        {
            return false;
        }

        if (ignoreOrder
            ? !left.SortEx().SequenceEqual(
                right.SortEx(),
                new ValidationSettingEqualityComparer(ignoreOrder))
            : !left.SequenceEqual(
                right,
                new ValidationSettingEqualityComparer(ignoreOrder)))
        {
            return false;
        }

        return true;
    }
}
