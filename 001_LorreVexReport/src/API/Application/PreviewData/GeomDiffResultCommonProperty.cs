/*
 * Carries the polygon text shared by both sides of a geometry difference and defines equality as
 * ordinal equality of that one string, with a comparer that exposes it to LINQ.
 */
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class GeomDiffResultCommonProperty
    {
        public string PolygonInfo { get; set; }
    }

    public static class GeometryDiffCommonPropertyExtensions
    {
        public static bool DeepEquals(this GeomDiffResultCommonProperty self, GeomDiffResultCommonProperty other)
        {
            // Throws if either object is null, because PolygonInfo is read without a check.
            return self.PolygonInfo == other.PolygonInfo;
        }
    }

    internal class GeometryDiffCommonPropertyEqualityComparer : IEqualityComparer<GeomDiffResultCommonProperty>
    {
        public bool Equals(GeomDiffResultCommonProperty left, GeomDiffResultCommonProperty right)
        {
            return GeometryDiffCommonPropertyExtensions.DeepEquals(left, right);
        }

        public int GetHashCode(GeomDiffResultCommonProperty val)
        {
            return val.GetHashCode();
        }
    }
}
