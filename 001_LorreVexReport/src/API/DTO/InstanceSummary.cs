/*
 * Pairs an instance from the first side with one from the second. Each side has its parent, child
 * ids, original component id, global bounding box and matrix, and the pair has a result.
 */
using System.Collections.Generic;

namespace LorreVex.Report.API.DTO {
    /// <summary>
    /// Every field, including Result, is nullable, so either side or the result itself can be
    /// missing.
    /// </summary>
    public class InstanceSummary {
        public string? FirstInstanceId { get; set; }
        public string? SecondInstanceId { get; set; }
        public string? FirstInstanceEnfId { get; set; }
        public string? SecondInstanceEnfId { get; set; }
        public string? FirstParentInstanceId { get; set; }
        public string? SecondParentInstanceId { get; set; }
        public List<string>? FirstChildInstanceIds { get; set; }
        public List<string>? SecondChildInstanceIds { get; set; }
        public string? FirstOriginalComponentId { get; set; }
        public string? SecondOriginalComponentId { get; set; }
        public string? FirstGlobalBoundingBox { get; set; }
        public string? SecondGlobalBoundingBox { get; set; }
        public string? FirstGlobalInstanceMatrix { get; set; }
        public string? SecondGlobalInstanceMatrix { get; set; }
        public string? InstanceResultId { get; set; }
        public string? Result { get; set; }
    }
}
