/*
 * Describes one instance in a model's hierarchy, linked to its parent and children by alias index,
 * and defines deep equality for it. DeepEquals compares ids, properties, links and placement;
 * ignoreOrder decides whether the Properties and child index lists must match in stored order. The
 * bounding box and matrix strings are parsed and printed again before comparison, so they are
 * compared by the text ToString gives, not as originally written. SortEx orders by AliasIndex, and
 * the comparer applies the same rules for LINQ calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using LorreVex.Share.Utils;
using LorreVex.Report.Domain.Type;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class Instance
    {
        public int AliasIndex { get; set; }
        public string Enfid { get; set; }
        public List<Property> Properties { get; set; }
        public string OriginalComponentEnfid { get; set; }
        public string OriginalInstanceEnfid { get; set; }
        /// <summary>
        /// Nullable: DeepEquals treats two nulls as equal and a null against any number as unequal.
        /// </summary>
        public int? ParentInstanceAliasIndex { get; set; }
        public List<int> ChildInstanceAliasIndexes { get; set; }
        public string GlobalBoundingBox { get; set; }
        public string GlobalInstanceMatrix { get; set; }
    }

    public static class InstanceExtensions
    {
        public static bool DeepEquals(this Instance self, Instance other, bool ignoreOrder = false)
        {
            return self.AliasIndex == other.AliasIndex
                && self.Enfid == other.Enfid
                && (ignoreOrder 
                    ? self.Properties.SortEx().SequenceEqual(other.Properties.SortEx(), new PropertyEqualityComparer()) 
                    : self.Properties.SequenceEqual(other.Properties, new PropertyEqualityComparer()))
                && self.OriginalComponentEnfid == other.OriginalComponentEnfid
                && self.OriginalInstanceEnfid == other.OriginalInstanceEnfid
                && self.ParentInstanceAliasIndex == other.ParentInstanceAliasIndex
                && self.ChildInstanceAliasIndexes.ListEquals(other.ChildInstanceAliasIndexes, ignoreOrder)
                && self.GlobalBoundingBox.NormalizeBoundingBox() == other.GlobalBoundingBox.NormalizeBoundingBox()
                && self.GlobalInstanceMatrix.NormalizeInstanceMatrix() == other.GlobalInstanceMatrix.NormalizeInstanceMatrix();
        }

        public static IOrderedEnumerable<Instance> SortEx(this IEnumerable<Instance> self)
        {
            // AliasIndex is an int, so this sorts by number: 2 comes before 10.
            return self.OrderBy(x => x.AliasIndex);
        }

        private static string NormalizeBoundingBox(this string self)
        {
            // A null string passes through without parsing, so two null boxes compare equal
            // without calling Parse.
            if (self == null)
            {
                return self;
            }

            // Parsing and then printing turns differently written strings for the same box into
            // one text before the == comparison in DeepEquals.
            return BoundingBox.Parse(self).ToString();
        }

        private static string NormalizeInstanceMatrix(this string self)
        {
            // Same null pass-through as for the bounding box, applied to the instance matrix text.
            if (self == null)
            {
                return self;
            }

            return InstanceMatrix.Parse(self).ToString();
        }
    }

    internal class InstanceEqualityComparer : IEqualityComparer<Instance>
    {
        private readonly bool _ignoreOrder;

        public InstanceEqualityComparer(bool ignoreOrder = false)
        {
            _ignoreOrder = ignoreOrder;
        }

        public bool Equals(Instance left, Instance right)
        {
            return InstanceExtensions.DeepEquals(left, right, _ignoreOrder);
        }

        public int GetHashCode(Instance val)
        {
            return val.GetHashCode();
        }
    }
}
