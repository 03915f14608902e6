/*
 * Represents a matched pair of component enfids from the two models together with a result text.
 * Equality covers all three fields, and ordering uses the two enfids joined with a dash.
 */
namespace LorreVex.Report.API.Application.PreviewData
{
    public class ComponentPair
    {
        public string? FirstComponentEnfid { get; set; }
        public string? SecondComponentEnfid { get; set; }
        public string? Result { get; set; }
    }

    public static class ComponentPairExtensions
    {
        public static bool DeepEquals(this ComponentPair self, ComponentPair other)
        {
            return self.FirstComponentEnfid == other.FirstComponentEnfid
                && self.SecondComponentEnfid == other.SecondComponentEnfid
                && self.Result == other.Result;
        }

        public static IOrderedEnumerable<ComponentPair> SortEx(this IEnumerable<ComponentPair> self)
        {
            // Result is not part of the sort key, so pairs with the same two enfids keep their
            // input order, because OrderBy is stable.
            return self.OrderBy(x => x.FirstComponentEnfid + "-" + x.SecondComponentEnfid);
        }
    }

    internal class ComponentPairEqualityComparer : IEqualityComparer<ComponentPair>
    {
        public bool Equals(ComponentPair left, ComponentPair right)
        {
            return left.DeepEquals(right);
        }
        public int GetHashCode(ComponentPair val)
        {
            return val.GetHashCode();
        }
    }
}
