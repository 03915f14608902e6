/*
 * Declares a per-draft event log read by int sequence, with batch adds and queries for the
 * current, latest, next and previous sequence. Next and previous return int? and take an optional
 * starting sequence.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Setting.Infrastructure.Repositories
{
    public interface IEventRepository
    {
        void AddEvents(IEnumerable<EventEntity> events);
        EventEntity GetEvent(Guid draftId, int sequence);
        int GetCurrentSequence(Guid draftId);
        int GetLatestSequence(Guid draftId);
        int? GetNextSequence(Guid draftId, int? fromSequence = null);
        int? GetPrevSequence(Guid draftId, int? fromSequence = null);
    }
}
