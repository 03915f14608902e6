/*
 * Declares persistence for MappingSetting aggregates, each found within a draft by type key and
 * property key. It offers add, update and an UndoRedo method taking the setting, an EventEntity
 * and an int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.MappingSettingAggregate
{
    public interface IMappingSettingRepository : IRepository<MappingSetting>
    {
        MappingSetting Add(MappingSetting setting);
        ValueTask<MappingSetting> Find(Guid draftId, string typeKey, string propertyKey);
        void Update(MappingSetting setting);
        void UndoRedo(MappingSetting setting, EventEntity eventEntity, int revision);
    }
}
