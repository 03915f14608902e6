/*
 * Handles a request to open a new revision on a stored draft and returns that draft. The draft is
 * loaded by id. It is marked updated and saved through the repository's unit of work only when
 * TryAddNewRevision succeeds, so a refused revision returns the draft unchanged without writing
 * anything.
 */
using System;
using MediatR;
using LorreVex.Setting.Domain.DraftAggregate;
using System.Threading;
using System.Threading.Tasks;

namespace LorreVex.Setting.API.Application.Commands;

public class AddNewRevisionCommand : IRequest<Draft?>
{
    public Guid DraftId { get; set; }
}

public class AddNewRevisionCommandHandler : IRequestHandler<AddNewRevisionCommand, Draft?>
{
    private readonly IDraftRepository _repository;

    public AddNewRevisionCommandHandler(IDraftRepository repository)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
    }

    public async Task<Draft?> Handle(AddNewRevisionCommand request, CancellationToken cancellationToken)
    {
        // An unknown draft id gives null.
        var result = await _repository.GetAsync(request.DraftId);

        if (result != null && result.TryAddNewRevision())
        {
            _repository.Update(result);
            await _repository.UnitOfWork.SaveEntitiesAsync(cancellationToken);
        }

        return result;
    }
}
