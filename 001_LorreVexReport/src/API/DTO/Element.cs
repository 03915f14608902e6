/*
 * A single element of a model: its Id, its ElementType, and an optional name, bounding box and
 * reference plane, all as strings.
 */
namespace LorreVex.Report.API.DTO {
    public class Element {
        public string Id { get; set; }
        public string ElementType { get; set; }
        public string? Name { get; set; }
        public string? BoundingBox { get; set; }
        public string? ReferencePlane { get; set; }
    }
}
