/*
 * Holds one parameter of a logic function and converts between its text token and a named value.
 * TryParse and Serialize mirror each other, so a non-fixed token written by Serialize is the one
 * TryParse accepts.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.LogicAggregate;

public class LogicParameter : Entity
{
    public string DisplayName { get; private set; } = null!;
    public string ParameterName { get; private set; } = null!;
    public ParameterType ParameterType { get; private set; } = null!;
    public ValueType ValueType { get; private set; } = null!;
    public int Order { get; private set; }
    public bool UserEditable { get; private set; }
    public string? DefaultValue { get; private set; }

    protected LogicParameter()
    {
    }

    public LogicParameter(
        string displayName,
        string parameterName,
        ParameterType parameterType,
        ValueType valueType,
        int order,
        bool userEditable,
        string? defaultValue = null)
    {
        DisplayName = displayName;
        ParameterType = parameterType;
        ParameterName = parameterName;
        ValueType = valueType;
        Order = order;
        UserEditable = userEditable;
        DefaultValue = defaultValue;
    }

    /// <summary>
    /// The token is handled by kind. A Tolerance ignores it and uses the tolerance argument, else
    /// the default, else "0". A FixedValue is kept only if its value type validates it. Any other
    /// kind must equal its variable name exactly, so an Element slot accepts only "elem".
    /// </summary>
    public bool TryParse(string parameter, decimal? tolerance, out ParameterValueData? valueData)
    {
        valueData = null;

        if (ParameterType == ParameterType.Tolerance)
        {
            var value = tolerance.HasValue ? tolerance.Value.ToString() : DefaultValue;

            valueData = new ParameterValueData(ParameterName, value ?? "0");

            return true;
        }

        if (ParameterType == ParameterType.FixedValue)
        {
            if (!ValueType.Validate(parameter))
            {
                return false;
            }

            valueData = new ParameterValueData(ParameterName, parameter);

            return true;
        }

        if (parameter != ParameterType.VariableName)
        {
            return false;
        }

        valueData = new ParameterValueData(ParameterName, ParameterType.VariableName!);

        return true;
    }

    /// <summary>
    /// Non-fixed kinds write their variable name, so Tolerance gives "tolerance"; a FixedValue
    /// writes its default, which may be null.
    /// </summary>
    public string Serialize()
    {
        return ParameterType != ParameterType.FixedValue ? ParameterType.VariableName : DefaultValue;
    }
}
