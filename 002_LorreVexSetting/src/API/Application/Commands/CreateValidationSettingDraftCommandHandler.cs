/*
 * Handles the request to open a new draft from a validation setting master. It loads the master by
 * the request's Id and asks that master to create a draft from the requested base version. It adds
 * the draft to the draft repository and saves through the repository's unit of work. Finally it
 * wraps the draft in a DTO together with a list that pairs it with its master id.
 */
namespace LorreVex.Setting.API.Application.Commands;

using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using LorreVex.Setting.API.DTO;
using Draft = LorreVex.Setting.API.DTO.Draft;

public class CreateValidationSettingDraftCommandHandler
    : IRequestHandler<CreateValidationSettingDraftCommand, NewDraftCommandResult<Draft>>
{
    private readonly IValidationSettingMasterRepository _masterRepository;
    private readonly IDraftRepository _draftRepository;
    private readonly ILogger<CreateValidationSettingDraftCommandHandler> _logger;

    public CreateValidationSettingDraftCommandHandler(
        IValidationSettingMasterRepository masterRepository,
        IDraftRepository draftRepository,
        ILogger<CreateValidationSettingDraftCommandHandler> logger)
    {
        _masterRepository = masterRepository ?? throw new ArgumentNullException(nameof(masterRepository));
        _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<NewDraftCommandResult<Draft>> Handle(CreateValidationSettingDraftCommand request, CancellationToken cancellationToken)
    {
        var master = await _masterRepository.GetAsync(request.Id);
        if (master == null)
        {
            // A missing master yields a null result rather than an exception, so the caller of
            // this handler must check for null.
            return null;
        }

        var draft = _draftRepository.Add(master.CreateNewDraft(request.BaseVersion));
        // The save must come after Add; without it the new draft is only tracked by the repository
        // and never persisted.
        await _draftRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

        var result = new Draft(draft);
        // The result holds the draft DTO twice: once as the main result, and once in a one-element
        // list keyed by the draft's MasterId.
        return new NewDraftCommandResult<Draft>(result, new List<(Guid id, Draft result)>()
        {
            (draft.MasterId, result)
        });
    }
}
