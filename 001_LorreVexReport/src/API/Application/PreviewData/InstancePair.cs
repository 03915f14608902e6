/*
 * Records the property results for a pair of instances, identified by their alias indexes, and
 * defines deep equality for it. DeepEquals checks both indexes first, and only then compares the
 * PropertyResults lists in stored order or after sorting both sides. The comparer carries the
 * ignoreOrder flag for LINQ calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class InstancePair
    {
        public int FirstInstanceAliasIndex { get; set; }
        public int SecondInstanceAliasIndex { get; set; }
        public List<PropertyResult> PropertyResults { get; set; }
    }

    public static class InstancePairExtensions
    {
        public static bool DeepEquals(this InstancePair self, InstancePair other, bool ignoreOrder = false)
        {
            if (self.FirstInstanceAliasIndex == other.FirstInstanceAliasIndex
            && self.SecondInstanceAliasIndex == other.SecondInstanceAliasIndex)
            {
                if (!ignoreOrder)
                {
                    return self.PropertyResults.SequenceEqual(other.PropertyResults, new PropertyResultEqualityComparer());
                }

                // Both sides go through the same SortEx so that matching items line up at the same
                // positions for SequenceEqual.
                return self.PropertyResults.SortEx().SequenceEqual(other.PropertyResults.SortEx(), new PropertyResultEqualityComparer());
            }

            return false;
        }

        public static IOrderedEnumerable<InstancePair> SortEx(this IEnumerable<InstancePair> self)
        {
            // The indexes become text, so the order is by characters: pair 10-1 sorts before pair
            // 2-1. Any fixed order works here, because both lists go through the same sort.
            return self.OrderBy(x => $"{x.FirstInstanceAliasIndex}-{x.SecondInstanceAliasIndex}");
        }
    }

    internal class InstancePairEqualityComparer : IEqualityComparer<InstancePair>
    {
        private readonly bool _ignoreOrder;

        public InstancePairEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(InstancePair left, InstancePair right)
        {
            return InstancePairExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(InstancePair val)
        {
            return val.GetHashCode();
        }
    }
}
