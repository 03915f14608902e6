/*
 * Exposes a read-only collection of DTO drafts, each paired with a Guid.
 */
using LorreVex.Setting.API.DTO;

namespace LorreVex.Setting.API.Application.Commands;

public interface INewDrafts
{
    IReadOnlyCollection<(Guid id, Draft draft)> Drafts { get; }
}
