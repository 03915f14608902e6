using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
/// <summary>
/// A component of one model. Only the model's id is kept.
/// </summary>
public class Component
    : Entity, IAggregateRoot
{
    public Guid ModelId { get; private set; }
    public ComponentType Type { get; private set; }
    public string? Name { get; private set; }
    public string EnfId { get; private set; }
    public string? GeometryType { get; private set; }
    public BoundingBox? BoundingBox { get; private set; }

    /// <summary>
    /// The Id is drawn here, since the bulk insert writes it as given.
    /// </summary>
    protected Component()
    {
        this.Id = Guid.NewGuid();
    }

    public Component(Model model, ComponentType type, string name, string enfId, string geometryType, BoundingBox? boundingBox)
        : this()
    {
        this.ModelId = model.Id;
        this.Type = type;
        this.Name = name;
        this.EnfId = enfId;
        this.GeometryType = geometryType;
        this.BoundingBox = boundingBox;
    }
}
