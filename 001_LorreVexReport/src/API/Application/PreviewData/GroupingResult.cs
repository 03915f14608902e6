/*
 * Records the candidate pairs found for one element type and property key, and defines deep
 * equality for it. DeepEquals requires matching ElementType and PropertyKey before it compares the
 * CandidatePairs lists, either in stored order or after sorting both with the CandidatePair
 * SortEx. The SortEx here orders whole results by type and key, and the comparer passes its flag
 * to DeepEquals for LINQ calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class GroupingResult
    {
        public string ElementType { get; set; }
        public string PropertyKey { get; set; }
        public List<CandidatePair> CandidatePairs { get; set; }
    }

    public static class GroupingResultExtensions
    {
        public static bool DeepEquals(this GroupingResult self, GroupingResult other, bool ignoreOrder = false)
        {
            if (self.ElementType == other.ElementType
            && self.PropertyKey == other.PropertyKey)
            {
                if (!ignoreOrder)
                {
                    return self.CandidatePairs.SequenceEqual(other.CandidatePairs, new CandidatePairEqualityComparer());
                }

                return self.CandidatePairs.SortEx().SequenceEqual(other.CandidatePairs.SortEx(), new CandidatePairEqualityComparer());
            }

            return false;
        }

        public static IOrderedEnumerable<GroupingResult> SortEx(this IEnumerable<GroupingResult> self)
        {
            // Example: type "Face" with key "Area" gives the key "Face-Area". A hyphen inside
            // either value can make two different type and key combinations produce the same key.
            return self.OrderBy(x => $"{x.ElementType}-{x.PropertyKey}");
        }
    }

    internal class GroupingResultEqualityComparer : IEqualityComparer<GroupingResult>
    {
        private readonly bool _ignoreOrder;

        public GroupingResultEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(GroupingResult left, GroupingResult right)
        {
            return GroupingResultExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(GroupingResult val)
        {
            return val.GetHashCode();
        }
    }
}
