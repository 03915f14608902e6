using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
/// <summary>
/// Attribute values for one side of a brep attribute result, with the box and the related Enf ids.
/// </summary>
public class BrepAttrResultProperty
    : Entity
{
    private List<string> _values;
    private List<string>? _relatedEnfIds;

    public IReadOnlyCollection<string>? Values => this._values;
    public BoundingBox? BoundingBox { get; private set; }
    public IReadOnlyCollection<string>? RelatedEnfIds => this._relatedEnfIds;

    protected BrepAttrResultProperty()
    {
        this.Id = Guid.NewGuid();
        this._values = new();
        this._relatedEnfIds = new();
    }

    /// <summary>
    /// A null list is kept as an empty list.
    /// </summary>
    public BrepAttrResultProperty(IEnumerable<string> values, BoundingBox? boundingBox, IEnumerable<string>? relatedEnfIds)
        : this()
    {
        if (values is { })
        {
            this._values.AddRange(values);
        }
        this.BoundingBox = boundingBox;
        if (relatedEnfIds is { })
        {
            this._relatedEnfIds.AddRange(relatedEnfIds);
        }
    }
}
