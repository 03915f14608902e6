/*
 * Describes one side of a geometric difference: a feature, min and max distances kept as strings,
 * the max-distance point and its display text, a local box, and seven lists of related ids,
 * distances and names. The protected constructor creates every list empty, and the public one
 * chains to it, so the lists exist before the optional inputs are copied in.
 */
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
public class GeomDiffResultProperty
    : Entity
{
    /// <summary>
    /// Declared nullable, but each is created in the protected constructor, so after construction
    /// through either constructor none of them is null.
    /// </summary>
    private List<string>? _relatedEnfIds;
    private List<string>? _relatedCadIds;
    private List<double>? _distancesToRelatedEnfId;
    private List<string>? _featureNames;
    private List<string>? _neighborFaceEnfIds;
    private List<string>? _neighborEdgeEnfIds;
    private List<string>? _relevantVolumeEnfIds;

    public string Feature { get; private set; }
    public string MinDist { get; private set; }
    public string MaxDist { get; private set; }
    public Point3D? MaxDistCod { get; private set; }
    public string MaxDistCodForDisplay { get; private set; }
    public BoundingBox? LocalMMBox { get; private set; }
    /// <summary>
    /// These properties hand out the backing lists themselves through a read-only interface, not
    /// copies, so they always show the current contents.
    /// </summary>
    public IReadOnlyCollection<string>? RelatedEnfIds => this._relatedEnfIds;
    public IReadOnlyCollection<string>? RelatedCadIds => this._relatedCadIds;
    public IReadOnlyCollection<double>? DistancesToRelatedEnfId => this._distancesToRelatedEnfId;
    public IReadOnlyCollection<string>? FeatureNames => this._featureNames;
    public IReadOnlyCollection<string>? NeighborFaceEnfIds => this._neighborFaceEnfIds;
    public IReadOnlyCollection<string>? NeighborEdgeEnfIds => this._neighborEdgeEnfIds;
    public IReadOnlyCollection<string>? RelevantVolumeEnfIds => this._relevantVolumeEnfIds;

    protected GeomDiffResultProperty()
    {
        this.Id = Guid.NewGuid();
        this._relatedEnfIds = new();
        this._relatedCadIds = new();
        this._distancesToRelatedEnfId = new();
        this._featureNames = new();
        this._neighborFaceEnfIds = new();
        this._neighborEdgeEnfIds = new();
        this._relevantVolumeEnfIds = new();
    }
    /// <summary>
    /// Each sequence argument is optional: null leaves the matching list empty, otherwise its items
    /// are appended in order. For example relatedEnfIds = null and distancesToRelatedEnfId = [0.5,
    /// 1.2] give an empty RelatedEnfIds and a two-item DistancesToRelatedEnfId; the constructor
    /// does not compare the lengths of the lists.
    /// </summary>
    public GeomDiffResultProperty(
        string feature,
        string minDist,
        string maxDist,
        Point3D? maxDistCod,
        string maxDistCodForDisplay,
        BoundingBox? localMMBox,
        IEnumerable<string>? relatedEnfIds,
        IEnumerable<string>? relatedCadIds,
        IEnumerable<double>? distancesToRelatedEnfId,
        IEnumerable<string>? featureNames,
        IEnumerable<string>? neighborFaceEnfIds,
        IEnumerable<string>? neighborEdgeEnfIds,
        IEnumerable<string>? relevantVolumeEnfIds)
    : this()
    {
        this.Feature = feature;
        this.MinDist = minDist;
        this.MaxDist = maxDist;
        this.MaxDistCod = maxDistCod;
        this.MaxDistCodForDisplay = maxDistCodForDisplay;
        this.LocalMMBox = localMMBox;

        // `is { }` is a non-null test; AddRange copies the items now, so later changes to the
        // caller's sequence are not seen here.
        if(relatedEnfIds is { })
        {
            this._relatedEnfIds.AddRange(relatedEnfIds);
        }
        if(relatedCadIds is { })
        {
            this._relatedCadIds.AddRange(relatedCadIds);
        }
        if(distancesToRelatedEnfId is { })
        {
            this._distancesToRelatedEnfId.AddRange(distancesToRelatedEnfId);
        }
        if(featureNames is { })
        {
            this._featureNames.AddRange(featureNames);
        }
        if(neighborFaceEnfIds is { })
        {
            this._neighborFaceEnfIds.AddRange(neighborFaceEnfIds);
        }
        if (neighborEdgeEnfIds is { })
        {
            this._neighborEdgeEnfIds.AddRange(neighborEdgeEnfIds);
        }
        if (relevantVolumeEnfIds is { })
        {
            this._relevantVolumeEnfIds.AddRange(relevantVolumeEnfIds);
        }
    }
}
