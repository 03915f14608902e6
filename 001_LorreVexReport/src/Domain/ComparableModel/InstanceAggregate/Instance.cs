/*
 * Represents one placed component as an entity that refers to its component, its optional original
 * element and its optional parent by id only; it owns a private property list exposed read-only,
 * and its child ids are set after construction.
 */
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
/// <summary>
/// One placement of a component in the assembly tree. The original instance is an element, and
/// parent and children are kept as ids only.
/// </summary>
public class Instance
    : Entity, IAggregateRoot
{
    public Guid OriginalComponentId { get; private set; }
    public Guid? OriginalInstanceId { get; private set; }
    public Guid? ParentInstanceId { get; private set; }
    public int AliasIndex { get; private set; }
    public string? EnfId { get; private set; }
    public List<Guid>? ChildInstanceIds { get; private set; }
    public BoundingBox? GlobalBoundingBox { get; private set; }
    public InstanceMatrix? GlobalInstanceMatrix { get; private set; }

    /// <summary>
    /// Properties hands out this same list typed as read-only, so it shows the current contents
    /// rather than a snapshot.
    /// </summary>
    private readonly List<InstanceProperty> _properties;
    public IReadOnlyCollection<InstanceProperty> Properties => this._properties;

    /// <summary>
    /// Both constructors run this one, so each instance gets a fresh random Id and non-null empty
    /// lists, which the AddRange call in the public constructor relies on.
    /// </summary>
    protected Instance()
    {
        this.Id = Guid.NewGuid();
        this.ChildInstanceIds = new List<Guid>();
        this._properties = new List<InstanceProperty>();
    }

    public Instance(
        Component originalComponent,
        Element? originalInstance,
        Instance? parent,
        int aliasIndex,
        string enfId,
        BoundingBox? globalBoundingBox,
        InstanceMatrix? globalInstanceMatrix,
        IEnumerable<InstanceProperty> properties)
        : this()
    {
        this.OriginalComponentId = originalComponent.Id;
        // Stays null when no original element or parent is given.
        this.OriginalInstanceId = originalInstance?.Id;
        this.ParentInstanceId = parent?.Id;
        this.AliasIndex = aliasIndex;
        this.EnfId = enfId;
        this.GlobalBoundingBox = globalBoundingBox;
        this.GlobalInstanceMatrix = globalInstanceMatrix;
        // A null properties sequence makes AddRange throw.
        this._properties.AddRange(properties);
    }

    /// <summary>
    /// Replaces the child list with the given ids, in the given order.
    /// </summary>
    public void SetChildInstanceIds(IEnumerable<Guid> childInstanceIds)
    {
        // ToList copies the ids, so later changes to the caller's collection do not reach this
        // instance.
        this.ChildInstanceIds = childInstanceIds.ToList();
    }
}
