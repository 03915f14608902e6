using LorreVex.Setting.Domain.DomainEvent;
using Newtonsoft.Json;

namespace LorreVex.Setting.Domain.Common
{
    /// <summary>
    /// Setting data that can apply itself to a draft.
    /// </summary>
    public interface ILogicSettingData
    {
        void Apply(DraftAggregate.Draft draft, LogicSetting setting);
    }
}
