/*
 * Pairs one element from the first side with one from the second. Each side keeps its id, name,
 * owner component, bounding box and reference plane, and the pair has a result.
 */
namespace LorreVex.Report.API.DTO {
    public class ElementSummary {
        public string ElementType { get; set; }
        /// <summary>
        /// Every per-side field is nullable, so either side can be left empty; ElementType,
        /// ElementResultId and Result are not nullable.
        /// </summary>
        public string? FirstElementId { get; set; }
        public string? SecondElementId { get; set; }
        public string? FirstElementEnfId { get; set; }
        public string? SecondElementEnfId { get; set; }
        public string? FirstElementName { get; set; }
        public string? SecondElementName { get; set; }
        public string? FirstOwnerComponentId { get; set; }
        public string? SecondOwnerComponentId { get; set; }
        public string? FirstElementBoundingBox { get; set; }
        public string? SecondElementBoundingBox { get; set; }
        public string? FirstElementReferencePlane { get; set; }
        public string? SecondElementReferencePlane { get; set; }
        public string ElementResultId { get; set; }
        public string Result { get; set; }
    }
}
