/*
 * Declares persistence for ElementExtractionSetting aggregates, found within a draft by element
 * type key alone, without a property key. Its UndoRedo takes the setting, an EventEntity and an
 * int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;
using System.Text.Json.Serialization;

namespace LorreVex.Setting.Domain.ElementExtractionSettingAggregate
{
    public interface IElementExtractionSettingRepository : IRepository<ElementExtractionSetting>
    {
        ElementExtractionSetting Add(ElementExtractionSetting setting);
        ValueTask<ElementExtractionSetting> Find(Guid draftId, string typeKey);
        void Update(ElementExtractionSetting setting);
        void UndoRedo(ElementExtractionSetting setting, EventEntity eventEntity, int revision);
    }
}
