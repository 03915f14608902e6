/*
 * Describes one compared pair of elements with its property results and gives it value equality.
 * DeepEquals checks the three ids, and only if all of them match does it compare the
 * PropertyResults lists, either in stored order or after sorting both sides. The comparer passes
 * its stored flag to DeepEquals so that SequenceEqual and similar LINQ calls can use it.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class ElementPair
    {
        public string ComponentPairFirstEnfid { get; set; }
        public string FirstElementEnfid { get; set; }
        public string SecondElementEnfid { get; set; }
        public List<PropertyResult> PropertyResults { get; set; }
    }

    public static class ElementPairExtensions
    {
        public static bool DeepEquals(this ElementPair self, ElementPair other, bool ignoreOrder = false)
        {
            if (self.ComponentPairFirstEnfid == other.ComponentPairFirstEnfid
            && self.FirstElementEnfid == other.FirstElementEnfid
            && self.SecondElementEnfid == other.SecondElementEnfid)
            {
                if (!ignoreOrder)
                {
                    // In stored order every item must match the item at the same position, so
                    // equal contents in a different order count as unequal.
                    return self.PropertyResults.SequenceEqual(other.PropertyResults, new PropertyResultEqualityComparer());
                }

                return self.PropertyResults.SortEx().SequenceEqual(other.PropertyResults.SortEx(), new PropertyResultEqualityComparer());
            }

            return false;
        }

        public static IOrderedEnumerable<ElementPair> SortEx(this IEnumerable<ElementPair> self)
        {
            // The key joins only the two element ids, for example "a-b". Pairs that share a key
            // keep their input order, because OrderBy is stable.
            return self.OrderBy(x => $"{x.FirstElementEnfid}-{x.SecondElementEnfid}");
        }
    }

    internal class ElementPairEqualityComparer : IEqualityComparer<ElementPair>
    {
        private readonly bool _ignoreOrder;

        public ElementPairEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(ElementPair left, ElementPair right)
        {
            return ElementPairExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(ElementPair val)
        {
            return val.GetHashCode();
        }
    }
}
