/*
 * Serializable form of a ParameterValue that keeps the ValueType as its enumeration id, which
 * ParameterValue.FromSnapshot turns back into the type.
 */
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.Common;

public class ParameterValueSnapshot
{
    public string        Name       { get; private set; }
    public int           ValueType  { get; private set; }
    public string? Value { get; private set; }

    private ParameterValueSnapshot() { }

    public ParameterValueSnapshot(ParameterValue value)
    {
        Name      = value.ParameterName;
        ValueType = value.ValueType.Id;
        Value = value.Value;
    }
    /// <summary>
    /// Builds a snapshot from loose parts, without a ParameterValue instance.
    /// </summary>
    public ParameterValueSnapshot(string name, ValueType valueType, string? value)
    {
        Name      = name;
        ValueType = valueType.Id;
        Value = value;
    }
}
