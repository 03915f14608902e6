/*
 * Declares persistence for ComparingSetting aggregates, each found within a draft by element type
 * key and property key, with add, update and an undo/redo entry that takes an EventEntity and an
 * int revision.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Jil;

namespace LorreVex.Setting.Domain.ComparingSettingAggregate
{
    public interface IComparingSettingRepository : IRepository<ComparingSetting>
    {
        ComparingSetting Add(ComparingSetting setting);
        ValueTask<ComparingSetting> Find(Guid draftId, string typeKey, string propertyKey);
        void Update(ComparingSetting setting);
        void UndoRedo(ComparingSetting setting, EventEntity eventEntity, int revision);
    }
}
