/*
 * Holds one element of a component: its ids, type, name, box, reference plane and a property list.
 * The list is filled once by the public constructor and exposed only read-only.
 */
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ElementAggregate;
/// <summary>
/// An element of one component, with its properties. Only the owner's id is kept.
/// </summary>
public class Element
    : Entity, IAggregateRoot
{
    public Guid OwnerComponentId { get; private set; }
    public string Type { get; private set; }
    public string? Name { get; private set; }
    public string EnfId { get; private set; }
    public BoundingBox? BoundingBox { get; private set; }
    public ReferencePlane? ReferencePlane { get; private set; }

    private readonly List<ElementProperty> _properties;
    public IReadOnlyCollection<ElementProperty> Properties => this._properties;

    /// <summary>
    /// Draws the Id and creates the list; the public constructor chains here, so its AddRange
    /// always has a list to append to.
    /// </summary>
    protected Element()
    {
        this.Id = Guid.NewGuid();
        this._properties = new List<ElementProperty>();
    }

    public Element(Component owner, string type, string name, string enfId, BoundingBox? boundingBox, ReferencePlane? referencePlane, IEnumerable<ElementProperty> properties)
        : this()
    {
        this.OwnerComponentId = owner.Id;
        this.Type = type;
        this.Name = name;
        this.EnfId = enfId;
        this.BoundingBox = boundingBox;
        this.ReferencePlane = referencePlane;
        // Properties are kept in the order given; a null sequence makes AddRange throw.
        this._properties.AddRange(properties);
    }
}
