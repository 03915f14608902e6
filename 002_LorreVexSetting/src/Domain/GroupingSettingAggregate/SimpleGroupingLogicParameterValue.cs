/*
 * Holds one value entered for a simple grouping logic parameter in a grouping setting's draft,
 * together with the parameter's display name and value type. SetValue runs inside draft.TryEdit
 * and checks the new value with the value type's predicate. FromSnapshot restores a value without
 * that check.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Share.Domain;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate;

public class SimpleGroupingLogicParameterValue : Entity
{
    public string ParameterDisplayName { get; private set; }
    public ValueType ValueType { get; private set; }
    public string Value { get; private set; }
    public Guid DraftId { get; private set; }

    protected SimpleGroupingLogicParameterValue()
    {
    }
    
    /// <summary>
    /// Copies the name and type from the parameter and the draft id from the setting; the initial
    /// value is stored without validation.
    /// </summary>
    public SimpleGroupingLogicParameterValue(GroupingSetting setting, SimpleGroupingLogicParameter parameter, string value)
    {
        ParameterDisplayName = parameter.DisplayName;
        ValueType = parameter.ValueType;
        Value = value;
        DraftId = setting.DraftId;
    }
    
    public static SimpleGroupingLogicParameterValue FromSnapshot(Guid draftId, ParameterValueSnapshot snapshot)
    {
        return new SimpleGroupingLogicParameterValue
        {
            DraftId = draftId,
            ParameterDisplayName = snapshot.Name,
            Value = snapshot.Value,
            ValueType = Enumeration.FromValue<ValueType>(snapshot.ValueType)
        };
    }

    public void SetValue(Draft draft, string value)
    {
        draft.TryEdit(DraftId, () =>
        {
            // A failing check throws inside the TryEdit callback before Value is assigned; for
            // example, an Integer parameter given "abc" throws.
            if (!ValueType.Validate(value))
            {
                throw new SettingDomainException($"Invalid parameter value: name={ParameterDisplayName} type={ValueType.Name} value={value}");
            }

            Value = value;
        });
    }
}
