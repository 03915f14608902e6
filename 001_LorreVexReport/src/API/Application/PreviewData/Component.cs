/*
 * Describes a component for preview, with helpers for equality and ordering. Equality compares
 * type, name, enfid and geometry type as text, and compares bounding boxes after normalising them.
 * Sorting is by enfid.
 */
using LorreVex.Report.Domain.Type;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class Component
    {
        public string? ComponentType { get; set; }
        public string? Name { get; set; }
        public string? Enfid { get; set; }
        public string? GeometryType { get; set; }
        public string? BoundingBox { get; set; }
    }

    public static class ComponentExtensions
    {
        public static bool DeepEquals(this Component self, Component other)
        {
            return self.ComponentType == other.ComponentType
                && self.Name == other.Name
                && self.Enfid == other.Enfid
                && self.GeometryType == other.GeometryType
                && self.BoundingBox.NormalizeBoundingBox() == other.BoundingBox.NormalizeBoundingBox();
        }

        public static IOrderedEnumerable<Component> SortEx(this IEnumerable<Component> self)
        {
            return self.OrderBy(x => x.Enfid);
        }

        /// <summary>
        /// Round-trips the text through BoundingBox.Parse and ToString, so both sides are compared
        /// in the form ToString produces. Null is passed through without parsing.
        /// </summary>
        private static string? NormalizeBoundingBox(this string? self) {
            if (self == null) {
                return self;
            }
            
            return BoundingBox.Parse(self).ToString();
        }
    }

    internal class ComponentEqualityComparer : IEqualityComparer<Component>
    {
        public bool Equals(Component left, Component right)
        {
            return left.DeepEquals(right);
        }
        public int GetHashCode(Component val)
        {
            return val.GetHashCode();
        }
    }
}
