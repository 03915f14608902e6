/*
 * Describes one geometry difference between a first and a second component. It has ids, a
 * GeomDiffType, a property block for each side and one block shared by both, plus a per-type
 * count. Every field in the nested blocks is nullable.
 */
using System;
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    public class GeomDiffResult {
        public string GeomDiffResultId { get; set; }
        public string GeomDiffType { get; set; }
        /// <summary>
        /// A 64-bit number kept apart from the string GeomDiffResultId.
        /// </summary>
        public Int64 GeomDiffId { get; set; }
        public string FirstComponentEnfId { get; set; }
        public string SecondComponentEnfId { get; set; }
        public GeomDiffResultProperty? FirstProperty { get; set; }
        public GeomDiffResultProperty? SecondProperty { get; set; }
        public GeomDiffResultCommonProperty? CommonProperty { get; set; }
    }

    public class GeomDiffResultProperty {
        public string? Feature { get; set; }
        public string? MinDist { get; set; }
        public string? MaxDist { get; set; }
        public string? MaxDistCod { get; set; }
        public string? MaxDistCodForDisplay { get; set; }
        public string? LocalMMBox { get; set; }
        public List<string>? RelatedEnfIds { get; set; }
        public List<string>? RelatedCadIds { get; set; }
        /// <summary>
        /// The only numeric list in the block; MinDist and MaxDist above are strings instead.
        /// </summary>
        public List<double>? DistancesToRelatedEnfId { get; set; }
        public List<string>? FeatureNames { get; set; }
        public List<string>? NeighborFaceEnfIds { get; set; }
        public List<string>? NeighborEdgeEnfIds { get; set; }
        public List<string>? RelevantVolumeEnfIds { get; set; }
    }

    public class GeomDiffResultCommonProperty {
        public string? PolygonInfo { get; set; }
    }

    /// <summary>
    /// Number of differences for one GeomDiffType; unlike the other type summaries it has only a
    /// Diff count.
    /// </summary>
    public class GeomDiffTypeSummary {
        public string GeomDiffType { get; set; }
        public int Diff { get; set; }
    }
}
