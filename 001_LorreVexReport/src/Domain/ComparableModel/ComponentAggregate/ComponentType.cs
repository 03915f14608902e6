using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
/// <summary>
/// Kind of a component; the names are the configurator file's componentType strings and the ids
/// are what is stored.
/// </summary>
public class ComponentType
    : Enumeration
{
    protected ComponentType(int id, string name) : base(id, name)
    {
    }

    public static ComponentType Assembly = new(1, "assembly");
    public static ComponentType Part = new(2, "part");
}
