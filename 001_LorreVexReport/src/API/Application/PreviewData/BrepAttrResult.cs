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
        /// ignoreOrder is accepted but not passed to the property comparisons, which always compare
        /// lists in order. The properties are dereferenced directly, so a null FirstProperty or
        /// SecondProperty on self throws.
        /// </summary>
        public static bool DeepEquals(this BrepAttrResult self, BrepAttrResult other, bool ignoreOrder = false)
        {
            return self.ComponentPairFirstEnfid == other.ComponentPairFirstEnfid
                && self.BrepAttrType == other.BrepAttrType
                && self.PropertyKey == other.PropertyKey
                && self.ValueType == other.ValueType
                && self.Result == other.Result
                && self.FirstProperty.DeepEquals(other.FirstProperty)
                && self.SecondProperty.DeepEquals(other.SecondProperty);
        }

        /// <summary>
        /// Orders by one composite string key; a null value list adds nothing to the key, so it
        /// sorts the same as an empty one.
        /// </summary>
        public static IOrderedEnumerable<BrepAttrResult> SortEx(this IEnumerable<BrepAttrResult> self)
        {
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
        /// Uses reference hash codes while Equals compares content, so equal but distinct results
        /// hash differently. Lookup by hash, such as Distinct, will not merge them.
        /// </summary>
        public int GetHashCode(BrepAttrResult val)
        {
            return val.GetHashCode();
        }
    }
    /// <summary>
    /// Values is expected to be set; only the bounding box and related identifiers may be null.
    /// </summary>
    public class BrepAttrResultProperty {
        public List<string> Values { get; set; } = default!;
        public List<double>? BoundingBox { get; set; }
        public List<string>? RelatedEnfIds { get; set; }
    }

    public static class BrepAttrPropertyExtensions
    {
        public static bool DeepEquals(this BrepAttrResultProperty self, BrepAttrResultProperty other, bool ignoreOrder = false)
        {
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
            return val.GetHashCode();
        }
    }
}
