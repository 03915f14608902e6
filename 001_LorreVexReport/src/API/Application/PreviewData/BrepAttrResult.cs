/*
 * Defines a comparison result for a Brep attribute of a component pair, holding one optional
 * property per model side. It also provides helpers that compare such results field by field and
 * put them in a stable order. DeepEquals on the result delegates to DeepEquals on each property.
 * That method compares the value, bounding box and related id lists through ListEquals. The two
 * comparers wrap these methods so LINQ operations such as SequenceEqual or Distinct can use them.
 */
using LorreVex.Share.Utils;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class BrepAttrResult {
        public string? ComponentPairFirstEnfid { get; set; }
        public string BrepAttrType { get; set; } = default!;
        public string PropertyKey { get; set; } = default!;
        public string ValueType { get; set; } = default!;
        public string? Result { get; set; }
        public BrepAttrResultProperty? FirstProperty { get; set; }
        public BrepAttrResultProperty? SecondProperty { get; set; }
    }


    public static class BrepAttrExtensions
    {
        /// <summary>
        /// ignoreOrder is passed on to the property comparisons. A null FirstProperty or
        /// SecondProperty equals only a null one.
        /// </summary>
        public static bool DeepEquals(this BrepAttrResult self, BrepAttrResult other, bool ignoreOrder = false)
        {
            return self.ComponentPairFirstEnfid == other.ComponentPairFirstEnfid
                && self.BrepAttrType == other.BrepAttrType
                && self.PropertyKey == other.PropertyKey
                && self.ValueType == other.ValueType
                && self.Result == other.Result
                && self.FirstProperty.DeepEquals(other.FirstProperty, ignoreOrder)
                && self.SecondProperty.DeepEquals(other.SecondProperty, ignoreOrder);
        }

        public static IOrderedEnumerable<BrepAttrResult> SortEx(this IEnumerable<BrepAttrResult> self)
        {
            // Sorts by one composite text key in which a null value list becomes an empty segment.
            // For example, a result with enfid A, type Face, key Area, first values 1 and 2 and no
            // second property sorts under A-Face-Area-1,2-.
            return self.OrderBy(x => $"{x.ComponentPairFirstEnfid}-{x.BrepAttrType}-{x.PropertyKey}-{(x.FirstProperty?.Values == null ? null : string.Join(",", x.FirstProperty.Values))}-{(x.SecondProperty?.Values == null ? null : string.Join(",", x.SecondProperty.Values))}");
        }
    }

    internal class BrepAttrEqualityComparer : IEqualityComparer<BrepAttrResult>
    {
        private bool _ignoreOrder;
        public BrepAttrEqualityComparer(bool ignoreOrder = false) {
            _ignoreOrder = ignoreOrder;
        }
        public bool Equals(BrepAttrResult left, BrepAttrResult right)
        {
            return left.DeepEquals(right, _ignoreOrder);
        }
        /// <summary>
        /// Hashes the compared text fields, so equal results hash alike whatever the order of
        /// their value lists.
        /// </summary>
        public int GetHashCode(BrepAttrResult val)
        {
            return HashCode.Combine(val.ComponentPairFirstEnfid, val.BrepAttrType, val.PropertyKey, val.ValueType, val.Result);
        }
    }
    public class BrepAttrResultProperty {
        public List<string> Values { get; set; } = default!;
        public List<double>? BoundingBox { get; set; }
        public List<string>? RelatedEnfIds { get; set; }
    }

    public static class BrepAttrPropertyExtensions
    {
        public static bool DeepEquals(this BrepAttrResultProperty self, BrepAttrResultProperty other, bool ignoreOrder = false)
        {
            // As an extension method, this runs even when self is null, as happens when the
            // result-level DeepEquals meets a missing side. Two nulls are equal, and a null never
            // equals an object.
            if (self == null || other == null)
            {
                return self == null && other == null;
            }
            return self.Values.ListEquals(other.Values, ignoreOrder)
                && self.BoundingBox.ListEquals(other.BoundingBox, ignoreOrder)
                && self.RelatedEnfIds.ListEquals(other.RelatedEnfIds, ignoreOrder);
        }
    }

    internal class BrepAttrPropertyEqualityComparer : IEqualityComparer<BrepAttrResultProperty>
    {
        public bool Equals(BrepAttrResultProperty left, BrepAttrResultProperty right)
        {
            return left.DeepEquals(right);
        }
        public int GetHashCode(BrepAttrResultProperty val)
        {
            var hash = new HashCode();
            // Hashes the Values entries in list order. This matches Equals here, which always
            // compares with ignoreOrder false. A null Values list yields the hash of no items.
            val.Values?.ForEach(hash.Add);
            return hash.ToHashCode();
        }
    }
}
