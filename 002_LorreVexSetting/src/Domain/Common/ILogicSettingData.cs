/*
 * Strategy that puts a LogicSetting into one of its modes for a draft.
 */
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.Common;

public interface ILogicSettingData
{
    void Apply(Draft draft, LogicSetting setting);
}
