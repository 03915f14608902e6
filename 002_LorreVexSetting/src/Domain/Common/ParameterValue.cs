/*
 * One named parameter value inside a LogicSetting, tied to the setting's draft and checked against
 * its ValueType.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using Exceptions_SettingDomainException = LorreVex.Setting.Domain.Exceptions;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Share.Domain;
using LorreVex.Setting.Domain.LogicAggregate;

namespace LorreVex.Setting.Domain.Common;

public class ParameterValue : Entity
{
    public string   ParameterName { get; private set; }
    public ValueType ValueType    { get; private set; }
    public string?  Value         { get; private set; }

    public Guid DraftId { get; private set; }

    protected ParameterValue()
    {
    }

    public ParameterValue(LogicSetting setting, LogicParameter logicParameter, string? value = default)
    {
        ParameterName = logicParameter.ParameterName;
        ValueType     = logicParameter.ValueType;
        DraftId       = setting.DraftId;

        // A blank value, or one that Validate rejects, falls back silently to the parameter's
        // DefaultValue. For example, null or "  " yields the default, unlike SetValue, which
        // throws.
        Value = (string.IsNullOrWhiteSpace(value) == false && ValueType.Validate(value))
                    ? value
                    : logicParameter.DefaultValue;
    }

    /// <summary>
    /// Takes the stored value as it is, without validation.
    /// </summary>
    public static ParameterValue FromSnapshot(Guid draftId, ParameterValueSnapshot snapshot)
    {
        return new ParameterValue
        {
            DraftId       = draftId,
            ParameterName = snapshot.Name,
            Value         = snapshot.Value,
            ValueType     = Enumeration.FromValue<ValueType>(snapshot.ValueType),
        };
    }

    #region Behavior
    public void SetValue(Draft draft, string value)
    {
        // The exception message includes the parameter name, the type name and the rejected value,
        // and Value stays unchanged when it throws.
        if (!ValueType.Validate(value))
            throw new Exceptions_SettingDomainException.SettingDomainException(
                $"Invalid parameter value: name={ParameterName} type={ValueType.Name} value={value}");

        Value = value;
    }
    #endregion
}
