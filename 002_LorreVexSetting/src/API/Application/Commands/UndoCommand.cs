/*
 * Requests an undo in a draft at the given sequence, returning an UndoRedoResult.
 */
using LorreVex.Setting.API.DTO;
using MediatR;

namespace LorreVex.Setting.API.Application.Commands
{
    public class UndoCommand : IRequest<UndoRedoResult>
    {
        public Guid DraftId { get; set; }
        public int Sequence { get; set; }
    }
}
