/*
 * Declares persistence for GroupingSetting aggregates, each found within a draft by both a type
 * key and a property key. It offers add, update and an UndoRedo method taking an EventEntity and
 * an int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate
{
    public interface IGroupingSettingRepository : IRepository<GroupingSetting>
    {
        GroupingSetting Add(GroupingSetting setting);
        ValueTask<GroupingSetting> Find(Guid draftId, string typeKey, string propertyKey);
        void Update(GroupingSetting setting);
        void UndoRedo(GroupingSetting setting, EventEntity eventEntity, int revision);
    }
}
