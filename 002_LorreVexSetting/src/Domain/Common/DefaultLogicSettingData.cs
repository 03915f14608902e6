/*
 * Applies default mode: Apply calls SetDefault, which clears the logic id, the snippet and the
 * parameters.
 */
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.Common;

public class DefaultLogicSettingData : ILogicSettingData
{
    public DefaultLogicSettingData()
    {
    }

    public void Apply(Draft draft, LogicSetting setting) => setting.SetDefault(draft);
}
