/*
 * Describes one first/second component pair: names, types, ids and optional geometry data for each
 * side, and the pair's Result. It also holds three lists of per-type counts, which reuse
 * TypeSummary, GeomDiffTypeSummary and BrepAttrTypeSummary.
 */
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    public class ComponentSummary {
        public string? ConfiguratorFileId { get; set; }
        public string FirstComponentId { get; set; }
        public string SecondComponentId { get; set; }
        public string FirstComponentName { get; set; }
        public string SecondComponentName { get; set; }
        public string FirstComponentType { get; set; }
        public string SecondComponentType { get; set; }
        public string FirstComponentEnfId { get; set; }
        public string SecondComponentEnfId { get; set; }
        public string? FirstComponentGeometryType { get; set; }
        public string? SecondComponentGeometryType { get; set; }
        public string? FirstComponentBoundingBox { get; set; }
        public string? SecondComponentBoundingBox { get; set; }
        public string? ComponentResultId { get; set; }
        public string Result { get; set; }
        /// <summary>
        /// Unlike the two lists below it, this list is not marked nullable.
        /// </summary>
        public List<TypeSummary> TypeSummaries { get; set; }
        public List<GeomDiffTypeSummary>? GeomDiffTypeSummaries { get; set; }
        public List<BrepAttrTypeSummary>? BrepAttrTypeSummaries { get; set; }
    }
}
