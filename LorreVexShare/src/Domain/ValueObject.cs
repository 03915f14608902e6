/*
 * Compares values by the ordered sequence of their atomic values, and hashes that sequence.
 */
using System.Collections.Generic;
using System.Linq;

namespace LorreVex.Share.Domain
{
    /// <summary>
    /// A value compared by its atomic values rather than by identity.
    /// </summary>
    public abstract class ValueObject
    {
        protected abstract IEnumerable<object?> GetAtomicValues();

        public override bool Equals(object obj)
        {
            if (obj == null || obj.GetType() != GetType())
            {
                return false;
            }
            // Order matters: atomic values (1, 2) do not equal (2, 1).
            return GetAtomicValues().SequenceEqual(((ValueObject)obj).GetAtomicValues());
        }

        public override int GetHashCode()
        {
            // Atomic values (1, null) give (17*31+1)*31+0 = 16368; a null counts as 0.
            return GetAtomicValues().Aggregate(17, (hash, value) => hash * 31 + (value?.GetHashCode() ?? 0));
        }
    }
}
