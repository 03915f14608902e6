/*
 * Enumeration of the result kinds an IntegratedResult can point to, with ids 1 to 5; the protected
 * constructor limits new kinds to this class and its subclasses.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
public class ResultType
    : Enumeration
{
    protected ResultType(int id, string name) : base(id, name)
    {
    }

    public static ResultType Component = new(1, nameof(Component));
    public static ResultType Element = new(2, nameof(Element));
    public static ResultType Instance = new(3, nameof(Instance));
    public static ResultType GeomDiff = new(4, nameof(GeomDiff));
    public static ResultType BrepAttr = new(5, nameof(BrepAttr));
}
