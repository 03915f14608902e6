/*
 * Saves a draft by running it through the application service's FixDraft and reports the outcome
 * as a SaveDraftResult wrapped in NewDraftCommandResult. A successful fix returns the fixed draft
 * with Success set to true. If FixDraft reports a reset, the fixed draft is also listed as a new
 * draft under its master id. A SaveDraftConflictException is caught, logged and turned into
 * Success false, carrying the draft as it was originally loaded.
 */
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.DraftAggregate;
using MediatR;
using Microsoft.Extensions.Logging;
using System.ComponentModel.DataAnnotations;

namespace LorreVex.Setting.API.Application.Commands
{
    public class SaveValidationSettingDraftCommand : IRequest<NewDraftCommandResult<SaveDraftResult>>
    {
        public Guid DraftId { get; set; }
    }

    public class SaveValidationSettingDraftCommandHandler : IRequestHandler<SaveValidationSettingDraftCommand, NewDraftCommandResult<SaveDraftResult>>
    {
        private readonly IDraftRepository _draftRepository;
        private readonly ValidationSettingApplicationService _service;
        private readonly ILogger<SaveValidationSettingDraftCommandHandler> _logger;

        public SaveValidationSettingDraftCommandHandler(
            IDraftRepository draftRepository,
            ValidationSettingApplicationService service,
            ILogger<SaveValidationSettingDraftCommandHandler> logger)
        {
            _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
            _service = service ?? throw new ArgumentNullException(nameof(service));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<NewDraftCommandResult<SaveDraftResult>> Handle(SaveValidationSettingDraftCommand request, CancellationToken cancellationToken)
        {
            // Stays empty unless the fixed draft was reset, so the conflict path always returns an
            // empty list.
            var newDrafts = new List<(Guid, DTO.Draft)>();

            // Loaded outside the try block, so exceptions from the repository propagate instead of
            // becoming a failed result.
            var requestedDraft = await _draftRepository.GetAsync(request.DraftId);

            try
            {
                var (fixedDraft, isReset) = await _service.FixDraft(requestedDraft, cancellationToken);

                var fixedDraftDto = new DTO.Draft(fixedDraft);

                if (isReset)
                {
                    // Pairs the reset draft with its MasterId in the new-drafts list.
                    newDrafts.Add((fixedDraft.MasterId, fixedDraftDto));
                }

                var result = new SaveDraftResult
                {
                    Draft = fixedDraftDto,
                    Success = true
                };

                return new NewDraftCommandResult<SaveDraftResult>(result, newDrafts);
            }
            catch (SaveDraftConflictException)
            {
                _logger.LogInformation("Conflict when saving draft: {DraftId}", request.DraftId);

                // Carries the draft as loaded before FixDraft, not any partly fixed state.
                SaveDraftResult result = new ()
                {
                    Draft = new(requestedDraft),
                    Success = false
                };

                return new NewDraftCommandResult<SaveDraftResult>(result, newDrafts);
            }
        }
    }    
}
