/*
 * Declares persistence for ElementTypeSetting aggregates, found within a draft by type key alone.
 * It offers add, update and an UndoRedo method that receives the setting, an EventEntity and an
 * int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using System.Threading.Tasks;

namespace LorreVex.Setting.Domain.ElementTypeSettingAggregate
{
    public interface IElementTypeSettingRepository : IRepository<ElementTypeSetting>
    {
        ElementTypeSetting Add(ElementTypeSetting setting);
        ValueTask<ElementTypeSetting> Find(Guid draftId, string typeKey);
        void Update(ElementTypeSetting setting);
        void UndoRedo(ElementTypeSetting setting, EventEntity eventEntity, int revision);
    }
}
