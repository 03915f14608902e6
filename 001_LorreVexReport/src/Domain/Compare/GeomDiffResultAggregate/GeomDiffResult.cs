/*
 * Records one geometric difference found inside a component pair for a configurator file. The
 * aggregate keeps only the Ids of the file and the owning pair, plus the diff type and numeric
 * diff id. It also holds two per-side property entities and one shared property entity, all built
 * by the caller and passed in.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
public class GeomDiffResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid OwnerComponentPairId { get; private set; }
    public string GeomDiffType { get; private set; }
    public long GeomDiffId { get; private set; }
    public GeomDiffResultProperty FirstProperty { get; private set; }
    public GeomDiffResultProperty SecondProperty { get; private set; }
    public GeomDiffResultCommonProperty CommonProperty { get; private set; }

    protected GeomDiffResult()
    {
        this.Id = Guid.NewGuid();
    }
    /// <summary>
    /// Chains to the protected constructor to get a new Guid Id, then takes just the Id from the
    /// file and owner objects; the three property objects are stored as the same references the
    /// caller passed.
    /// </summary>
    public GeomDiffResult(
        ConfiguratorFile configuratorFile, 
        ComponentPair owner, 
        string diffType, 
        long diffId, 
        GeomDiffResultProperty firstProperty, 
        GeomDiffResultProperty secondProperty, 
        GeomDiffResultCommonProperty commonProperty) : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.OwnerComponentPairId = owner.Id;
        this.GeomDiffType = diffType;
        this.GeomDiffId = diffId;
        this.FirstProperty = firstProperty;
        this.SecondProperty = secondProperty;
        this.CommonProperty = commonProperty;
    }
}
