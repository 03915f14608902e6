/*
 * Holds one attribute comparison between a first and a second component, plus per-type counts of
 * such comparisons. Each side has an optional property block with values, a bounding box and
 * related ids.
 */
using System;
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    public class BrepAttrResult {
        public string BrepAttrResultId { get; set; }
        public string FirstComponentEnfId { get; set; }
        public string SecondComponentEnfId { get; set; }
        public string BrepAttrType { get; set; }
        public string PropertyKey { get; set; }
        public string ValueType { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// Either side's block may be null, so check it before reading Values or RelatedEnfIds.
        /// </summary>
        public BrepAttrResultProperty? FirstProperty { get; set; }
        public BrepAttrResultProperty? SecondProperty { get; set; }
    }

    public class BrepAttrResultProperty {
        public List<string>? Values { get; set; }
        public string? BoundingBox { get; set; }
        public List<string>? RelatedEnfIds { get; set; }
    }

    /// <summary>
    /// Same, Diff, SourceOnly and TargetOnly are separate counts for one BrepAttrType.
    /// </summary>
    public class BrepAttrTypeSummary {
        public string BrepAttrType { get; set; }
        public int Same { get; set; }
        public int Diff { get; set; }
        public int SourceOnly { get; set; }
        public int TargetOnly { get; set; }
    }
}
