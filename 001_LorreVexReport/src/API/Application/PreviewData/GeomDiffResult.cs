/*
 * Represents one geometry difference found for a component pair, with a property block for each
 * side plus a shared block, and defines deep value equality over it. DeepEquals compares the ids
 * and the type first, then hands off to the per-side and common property comparisons, stopping at
 * the first mismatch. SortEx gives lists a canonical order, and the comparer exposes DeepEquals to
 * LINQ.
 */
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class GeomDiffResult
    {
        public string ComponentPairFirstEnfid { get; set; }
        public string GeomDiffType { get; set; }
        public long GeomDiffId { get; set; }
        public GeomDiffResultProperty FirstProperty { get; set; }
        public GeomDiffResultProperty SecondProperty { get; set; }
        public GeomDiffResultCommonProperty CommonProperty { get; set; }
    }

    public static class GeometryDiffExtensions
    {
        /// <summary>
        /// The ignoreOrder flag is passed on to the property comparison of the lists inside
        /// FirstProperty and SecondProperty.
        /// </summary>
        public static bool DeepEquals(this GeomDiffResult self, GeomDiffResult other, bool ignoreOrder = false)
        {
            // All three nested properties must be non-null on both sides. The nested DeepEquals
            // methods read members without a null check, so a null throws NullReferenceException
            // instead of comparing.
            return self.ComponentPairFirstEnfid == other.ComponentPairFirstEnfid
                && self.GeomDiffType == other.GeomDiffType
                && self.GeomDiffId == other.GeomDiffId
                && GeometryDiffPropertyExtensions.DeepEquals(self.FirstProperty, other.FirstProperty, ignoreOrder)
                && GeometryDiffPropertyExtensions.DeepEquals(self.SecondProperty, other.SecondProperty, ignoreOrder)
                && GeometryDiffCommonPropertyExtensions.DeepEquals(self.CommonProperty, other.CommonProperty);
        }

        public static IOrderedEnumerable<GeomDiffResult> SortEx(this IEnumerable<GeomDiffResult> self)
        {
            // GeomDiffId is turned into text inside the key, so ids sort by characters: id 10
            // sorts before id 9 when the other parts match.
            return self.OrderBy(x => $"{x.ComponentPairFirstEnfid}-{x.GeomDiffType}-{x.GeomDiffId}");
        }
    }

    internal class GeometryDiffEqualityComparer : IEqualityComparer<GeomDiffResult>
    {
        private readonly bool _ignoreOrder;

        public GeometryDiffEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(GeomDiffResult left, GeomDiffResult right)
        {
            return GeometryDiffExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(GeomDiffResult val)
        {
            return val.GetHashCode();
        }
    }
}
