/*
 * Declares persistence for PropertyExtractionSetting aggregates, each found within a draft by the
 * pair of type key and property key. It offers add, update and an UndoRedo method that receives
 * the setting, an EventEntity and an int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.PropertyExtractionSettingAggregate
{
    public interface IPropertyExtractionSettingRepository : IRepository<PropertyExtractionSetting>
    {
        PropertyExtractionSetting Add(PropertyExtractionSetting setting);
        ValueTask<PropertyExtractionSetting> Find(Guid draftId, string typeKey, string propertyKey);
        void Update(PropertyExtractionSetting setting);
        void UndoRedo(PropertyExtractionSetting setting, EventEntity eventEntity, int revision);
    }
}
