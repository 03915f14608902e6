/*
 * Represents a proposed match of one enfid from each model. It comes with field-wise equality, a
 * comparer for LINQ use, and ordering by the two ids joined with a dash, where a null id
 * contributes an empty string.
 */
using LorreVex.Report.Domain.Type;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class CandidatePair
    {
        public string? FirstEnfid { get; set; }
        public string? SecondEnfid { get; set; }
    }

    public static class CandidatePairExtensions
    {
        public static bool DeepEquals(this CandidatePair self, CandidatePair other)
        {
            return self.FirstEnfid == other.FirstEnfid
                && self.SecondEnfid == other.SecondEnfid;
        }

        public static IOrderedEnumerable<CandidatePair> SortEx(this IEnumerable<CandidatePair> self)
        {
            return self.OrderBy(x => x.FirstEnfid + "-" + x.SecondEnfid);
        }
    }

    internal class CandidatePairEqualityComparer : IEqualityComparer<CandidatePair>
    {
        public bool Equals(CandidatePair left, CandidatePair right)
        {
            return left.DeepEquals(right);
        }
        public int GetHashCode(CandidatePair val)
        {
            // Hashes the same two fields that Equals compares, so pairs equal under DeepEquals
            // share a hash.
            return HashCode.Combine(val.FirstEnfid, val.SecondEnfid);
        }
    }
}
