/*
 * Identifies a first/second component pair by file, ids, names and types, with optional difference
 * counts for each GeomDiffType. Its fields are a subset of ComponentSummary's.
 */
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    public class GeomDiffComponentSummary {
        public string? ConfiguratorFileId { get; set; }
        public string FirstComponentId { get; set; }
        public string SecondComponentId { get; set; }
        public string FirstComponentName { get; set; }
        public string SecondComponentName { get; set; }
        public string FirstComponentType { get; set; }
        public string SecondComponentType { get; set; }
        public string FirstComponentEnfId { get; set; }
        public string SecondComponentEnfId { get; set; }
        public List<GeomDiffTypeSummary>? GeomDiffTypeSummaries { get; set; }
    }
}
