/*
 * Holds the polygon information text shared by both sides of a geometric difference; each instance
 * gets a fresh Guid Id through the protected constructor.
 */
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
public class GeomDiffResultCommonProperty
    : Entity
{
    public string PolygonInfo { get; private set; }

    protected GeomDiffResultCommonProperty()
    {
        this.Id = Guid.NewGuid();
    }
    public GeomDiffResultCommonProperty(string polygonInfo)
        : this()
    {
        this.PolygonInfo = polygonInfo;
    }
}
