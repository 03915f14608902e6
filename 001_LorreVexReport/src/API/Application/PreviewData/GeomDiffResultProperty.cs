/*
 * Holds the measured data for one side of a geometry difference and defines deep equality over all
 * of it. Scalar strings are compared directly, and every list goes through ListEquals from the
 * shared utilities with the caller's ignoreOrder flag passed on. The comparer class passes no
 * flag, which leaves ignoreOrder at false.
 */
using System.Collections.Generic;

using LorreVex.Share.Utils;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class GeomDiffResultProperty
    {
        public string Feature { get; set; }
        public string MaxDist { get; set; }
        /// <summary>
        /// MaxDistCod holds numbers and MaxDistCodForDisplay is a separate string. DeepEquals
        /// checks both, so a change in either one makes the records unequal.
        /// </summary>
        public List<double> MaxDistCod { get; set; }
        public string MaxDistCodForDisplay { get; set; }
        public List<string> RelatedCadIds { get; set; }
        public List<string> RelatedEnfIds { get; set; }
        public List<double> DistancesToRelatedEnfId { get; set; }
        public List<double> LocalMMBox { get; set; }
        public string MinDist { get; set; }
        public List<string> FeatureNames { get; set; }
        public List<string> NeighborFaceEnfIds { get; set; }
        public List<string> NeighborEdgeEnfIds { get; set; }
        public List<string> RelevantVolumeEnfIds { get; set; }
    }

    public static class GeometryDiffPropertyExtensions
    {
        public static bool DeepEquals(this GeomDiffResultProperty self, GeomDiffResultProperty other, bool ignoreOrder = false)
        {
            // The && chain stops at the first unequal member, so the string checks run before any
            // list comparison.
            return self.Feature == other.Feature
                && self.MaxDist == other.MaxDist
                && self.MinDist == other.MinDist
                && self.MaxDistCod.ListEquals(other.MaxDistCod, ignoreOrder)
                && self.MaxDistCodForDisplay == other.MaxDistCodForDisplay
                && self.RelatedCadIds.ListEquals(other.RelatedCadIds, ignoreOrder)
                && self.RelatedEnfIds.ListEquals(other.RelatedEnfIds, ignoreOrder)
                && self.DistancesToRelatedEnfId.ListEquals(other.DistancesToRelatedEnfId, ignoreOrder)
                && self.LocalMMBox.ListEquals(other.LocalMMBox, ignoreOrder)
                && self.FeatureNames.ListEquals(other.FeatureNames, ignoreOrder)
                && self.NeighborFaceEnfIds.ListEquals(other.NeighborFaceEnfIds, ignoreOrder)
                && self.NeighborEdgeEnfIds.ListEquals(other.NeighborEdgeEnfIds, ignoreOrder)
                && self.RelevantVolumeEnfIds.ListEquals(other.RelevantVolumeEnfIds, ignoreOrder);
        }
    }
    internal class GeometryDiffPropertyEqualityComparer : IEqualityComparer<GeomDiffResultProperty>
    {
        public bool Equals(GeomDiffResultProperty left, GeomDiffResultProperty right)
        {
            // No ignoreOrder argument is given, so this comparer always uses the default of false
            // in DeepEquals.
            return GeometryDiffPropertyExtensions.DeepEquals(left, right);
        }

        public int GetHashCode(GeomDiffResultProperty val)
        {
            return val.GetHashCode();
        }
    }
}
