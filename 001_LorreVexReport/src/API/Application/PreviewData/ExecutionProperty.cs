/*
 * Models one key/value execution property and gives it value equality on both strings. SortEx
 * orders by Key so that two lists can be compared without regard to order, and a comparer class
 * lets LINQ calls use DeepEquals.
 */
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class ExecutionProperty
    {
        public string Key { get; set; }
        public string Value { get; set; }
    }

    public static class ExecutionPropertyExtensions
    {
        public static bool DeepEquals(this ExecutionProperty self, ExecutionProperty other, bool ignoreOrder = false)
        {
            return self.Key == other.Key
                && self.Value == other.Value;
        }

        public static IOrderedEnumerable<ExecutionProperty> SortEx(this IEnumerable<ExecutionProperty> self)
        {
            // Only Key is the sort key, so two entries with the same key but different values keep
            // their input order and can still mismatch by position.
            return self.OrderBy(x => x.Key);
        }

    }
    internal class ExecutionPropertyEqualityComparer : IEqualityComparer<ExecutionProperty>
    {
        private readonly bool _ignoreOrder;

        public ExecutionPropertyEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(ExecutionProperty left, ExecutionProperty right)
        {
            return ExecutionPropertyExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(ExecutionProperty val)
        {
            return val.GetHashCode();
        }
    }
}
