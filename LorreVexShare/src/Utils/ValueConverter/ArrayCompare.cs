/*
 * EF value comparers for list-valued columns: equality element by element in order, a hash built
 * from the elements, and a snapshot copy.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.EntityFrameworkCore.ChangeTracking;

namespace LorreVex.Share.Utils.ValueConverter
{
    /// <summary>
    /// Compares array columns element by element, so that EF notices a change inside the list.
    /// </summary>
    public class StringArrayCompare : ValueComparer<IReadOnlyCollection<string>>
    {
        /// <summary>
        /// The ToList snapshot is a separate copy, so an in-place change to the tracked list
        /// differs from it; a null element hashes as 0.
        /// </summary>
        public StringArrayCompare()
            : base((a, b) => a == null ? b == null : b != null && a.SequenceEqual(b),
                   x => x.Aggregate(17, (hash, v) => hash * 31 + (v == null ? 0 : v.GetHashCode())),
                   x => x.ToList())
        {
        }
    }

    public class DoubleArrayCompare : ValueComparer<IReadOnlyCollection<double>>
    {
        public DoubleArrayCompare()
            : base((a, b) => a == null ? b == null : b != null && a.SequenceEqual(b),
                   x => x.Aggregate(17, (hash, v) => hash * 31 + v.GetHashCode()),
                   x => x.ToList())
        {
        }
    }
}
