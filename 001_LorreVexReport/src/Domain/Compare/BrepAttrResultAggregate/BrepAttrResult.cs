/*
 * Stores one brep attribute comparison. It keeps only the ids of the configurator file and of the
 * owning component pair, plus the attribute type, property key, value type, the outcome, and one
 * BrepAttrResultProperty for each side.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
/// <summary>
/// One brep attribute comparison inside a component pair, with the values of each side.
/// </summary>
public class BrepAttrResult
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public Guid OwnerComponentPairId { get; private set; }
    public string? BrepAttrType { get; private set; }
    public string? PropertyKey { get; private set; }
    public string? ValueType { get; private set; }
    public Result Result { get; private set; }
    public BrepAttrResultProperty FirstProperty { get; private set; }
    public BrepAttrResultProperty SecondProperty { get; private set; }

    /// <summary>
    /// The Id is drawn here; the public constructor chains to this one, so every result gets a new
    /// Guid.
    /// </summary>
    protected BrepAttrResult()
    {
        this.Id = Guid.NewGuid();
    }

    public BrepAttrResult(
        ConfiguratorFile configuratorFile,
        ComponentPair componentPair,
        string brepAttrType,
        string propertyKey,
        string valueType,
        Result result,
        BrepAttrResultProperty firstProperty,
        BrepAttrResultProperty seccondProperty) : this()
    {
        // Only the ids are read from the passed objects, so they must already carry their final
        // ids; a null argument fails here.
        this.ConfiguratorFileId = configuratorFile.Id;
        this.OwnerComponentPairId = componentPair.Id;
        this.BrepAttrType = brepAttrType;
        this.PropertyKey = propertyKey;
        this.ValueType = valueType;
        this.Result = result;
        // seccondProperty holds the values of the second side, as FirstProperty does for the
        // first.
        this.FirstProperty = firstProperty;
        this.SecondProperty = seccondProperty;
    }
}
