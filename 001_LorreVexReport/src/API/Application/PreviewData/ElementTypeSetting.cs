/*
 * Holds one element type's execution setting and gives it value equality over both strings. SortEx
 * orders by ElementType so that lists can be compared regardless of order, and the comparer wraps
 * DeepEquals for LINQ calls such as SequenceEqual.
 */
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class ElementTypeSetting
    {
        /// <summary>
        /// Written for a disabled type: the customize table writes "not compare" as an empty cell.
        /// </summary>
        public const string NonCompareTypeString = "";

        public string ElementType { get; set; }
        public string ExecutionType { get; set; }
    }

    public static class ElementTypeSettingExtensions
    {
        public static bool DeepEquals(this ElementTypeSetting self, ElementTypeSetting other, bool ignoreOrder = false)
        {
            // Ordinal string equality on both fields; two null values count as equal.
            return self.ElementType == other.ElementType
                && self.ExecutionType == other.ExecutionType;
        }

        public static IOrderedEnumerable<ElementTypeSetting> SortEx(this IEnumerable<ElementTypeSetting> self)
        {
            // Ties on ElementType keep their input order, so settings with duplicate types listed
            // in different orders still compare unequal after sorting.
            return self.OrderBy(x => x.ElementType);
        }
    }

    internal class ElementTypeSettingEqualityComparer : IEqualityComparer<ElementTypeSetting>
    {
        private readonly bool _ignoreOrder;

        public ElementTypeSettingEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(ElementTypeSetting left, ElementTypeSetting right)
        {
            return ElementTypeSettingExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(ElementTypeSetting val)
        {
            return val.GetHashCode();
        }
    }
}
