using System.Collections.Generic;
using System.Linq;

namespace LorreVex.Share.Utils
{
    public static class ListExtensions
    {
        /// <summary>
        /// Exact element equality; with ignoreOrder the lists compare as multisets. Two nulls are
        /// equal, a null and a list are not.
        /// </summary>
        public static bool ListEquals<T>(this List<T> self, List<T> other, bool ignoreOrder)
        {
            if (self == null || other == null)
            {
                return self == null && other == null;
            }
            if (ignoreOrder)
            {
                return self.OrderBy(x => x).SequenceEqual(other.OrderBy(x => x));
            }
            return self.SequenceEqual(other);
        }
    }
}
