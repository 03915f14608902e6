/*
 * Describes an element for preview and compares two elements field by field, returning false at
 * the first difference. Bounding boxes and reference planes are compared after a parse and
 * ToString round trip. Properties are compared through PropertyEqualityComparer, and sorting is by
 * enfid.
 */
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class Element {
        public string? Name { get; set; }
        public string? Type { get; set; }
        public string? BoundingBox { get; set; }
        public string? OwnerComponent { get; set; }
        public List<Property> Properties { get; set; } = default!;
        public string? ReferencePlane { get; set; }
        public string? Enfid { get; set; }
    }


    public static class ElementExtensions
    {
        /// <summary>
        /// Checks run in field order from name to enfid. The two normalisers parse a field only
        /// when it is non-null.
        /// </summary>
        public static bool DeepEquals(this Element self, Element other, bool ignoreOrder = false)
        {
            if (self.Name != other.Name) {
                return false;
            }
            if (self.Type != other.Type) {
                return false;
            }
            if (self.BoundingBox.NormalizeBoundingBox() != other.BoundingBox.NormalizeBoundingBox()) {
                return false;
            }
            if (self.OwnerComponent != other.OwnerComponent) {
                return false;
            }
            // With ignoreOrder, both property lists are first ordered by the Property SortEx key,
            // so the same properties listed in a different order compare equal. Without it,
            // position matters, and lists of different lengths differ.
            if (ignoreOrder ? !self.Properties.SortEx().SequenceEqual(other.Properties.SortEx(), new PropertyEqualityComparer()) : !self.Properties.SequenceEqual(other.Properties, new PropertyEqualityComparer())) {
                return false;
            }
            if (self.ReferencePlane.NormalizeReferencePlane() != other.ReferencePlane.NormalizeReferencePlane()) {
                return false;
            }
            if (self.Enfid != other.Enfid) {
                return false;
            }
            return true;
        }

        public static IOrderedEnumerable<Element> SortEx(this IEnumerable<Element> self)
        {
            return self.OrderBy(x => x.Enfid);
        }

        private static string? NormalizeBoundingBox(this string? self) {
            if (self == null) {
                return self;
            }
            
            return BoundingBox.Parse(self).ToString();
        }

        /// <summary>
        /// Uses the same round trip as the bounding box normaliser, but through
        /// ReferencePlane.Parse. Null is passed through without parsing.
        /// </summary>
        private static string? NormalizeReferencePlane(this string? self) {
            if (self == null) {
                return self;
            }
            
            return ReferencePlane.Parse(self).ToString();
        }
    }

    internal class ElementEqualityComparer : IEqualityComparer<Element>
    {
        bool _ignoreOrder = default;
        /// <summary>
        /// The flag is handed to every DeepEquals call this comparer makes.
        /// </summary>
        public ElementEqualityComparer(bool ignoreOrder = false) {
            _ignoreOrder = ignoreOrder;
        }
        public bool Equals(Element left, Element right)
        {
            return left.DeepEquals(right, _ignoreOrder);
        }
        public int GetHashCode(Element val)
        {
            return val.GetHashCode();
        }
    }
}
