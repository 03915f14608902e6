/*
 * Applies defined-logic mode. A null logic is rejected at construction, and null values become an
 * empty list.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;

namespace LorreVex.Setting.Domain.Common;

public class LogicSettingData : ILogicSettingData
{
    private readonly Logic _logic;
    private readonly IEnumerable<ParameterValueData> _values;

    public LogicSettingData(Logic logic, IEnumerable<ParameterValueData>? values = null)
    {
        _logic  = logic ?? throw new SettingDomainException("Logic is required", new ArgumentNullException(nameof(logic)));
        _values = values ?? Enumerable.Empty<ParameterValueData>();
    }

    public void Apply(Draft draft, LogicSetting setting)
    {
        // SetLogic first resets the parameters to their defaults, and then the supplied values
        // override them. Unknown names are skipped, and a rejected value throws after the earlier
        // changes are already made.
        setting.SetLogic(draft, _logic);
        foreach (var pv in _values)
        {
            setting.SetParameterValue(draft, pv.ParameterName, pv.Value);
        }
    }
}
