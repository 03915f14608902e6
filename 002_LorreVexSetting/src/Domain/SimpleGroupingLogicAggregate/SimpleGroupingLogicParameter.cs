/*
 * A user-facing parameter of a simple grouping logic: display name, value type, a default value
 * kept as a string, display order, and the logic parameters it maps onto. SimpleGroupingLogic
 * checks that these mappings match in value type and are not duplicated.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Domain;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

public class SimpleGroupingLogicParameter : Entity
{
    private readonly List<ParameterMappingTarget> _mappingTarget;

    public string DisplayName { get; private set; }

    public ValueType ValueType { get; private set; }

    public string DefaultValue { get; private set; }

    public int DisplayOrder { get; private set; }

    public IReadOnlyCollection<ParameterMappingTarget> MappingTarget => _mappingTarget;

    /// <summary>
    /// Creating the list here means MappingTarget is never null, even for instances built through
    /// this constructor alone.
    /// </summary>
    protected SimpleGroupingLogicParameter()
    {
        _mappingTarget = new List<ParameterMappingTarget>();
    }

    public SimpleGroupingLogicParameter(
        string displayName,
        string defaultValue,
        int displayOrder,
        ValueType valueType,
        IEnumerable<ParameterMappingTarget> mappingTarget)
        : this()
    {
        DisplayName = displayName;
        DefaultValue = defaultValue;
        DisplayOrder = displayOrder;
        ValueType = valueType;
        _mappingTarget.AddRange(mappingTarget);
    }
}
