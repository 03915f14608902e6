/*
 * Wraps draft edits and draft fixing so that repository registration and saving happen in one
 * place. Edit loads a draft, runs the caller's edit on it, and registers an update only when that
 * edit moved the draft into OnEdit from another state, then saves. FixDraft tries to fix a draft,
 * adds it to its master as a new version, adds a fresh draft made from the master, and saves all
 * of these changes in one call.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using MediatR;

namespace LorreVex.Setting.API.Application.ApplicationServices;

public class SaveDraftConflictException : Exception
{
}

public class ValidationSettingApplicationService
{
    private readonly IValidationSettingMasterRepository _masterRepository;
    private readonly IDraftRepository _draftRepository;

    public ValidationSettingApplicationService(
        IValidationSettingMasterRepository masterRepository,
        IDraftRepository draftRepository)
    {
        _masterRepository = masterRepository ?? throw new ArgumentNullException(nameof(masterRepository));
        _draftRepository = draftRepository ?? throw new ArgumentNullException(nameof(draftRepository));
    }

    public async Task<T> Edit<T>(Guid draftId, Func<Draft, Task<T>> edit, CancellationToken cancellationToken)
    {
        var draft = await _draftRepository.GetAsync(draftId);
        if (draft == null)
        {
            throw new Exception("Edit target not found.");
        }

        // Read before the edit runs, so Update is registered only on the move into OnEdit and not
        // on each later edit of a draft already in OnEdit.
        var alreadyModified = draft.State == DraftState.OnEdit;

        var result = await edit(draft);

        if (!alreadyModified && draft.State == DraftState.OnEdit)
        {
            _draftRepository.Update(draft);
        }
        await _draftRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

        return result;
    }

    public async Task<(Draft draft, bool isFixed)> FixDraft(Draft draft, CancellationToken cancellationToken)
    {
        // If TryFix fails, the same draft comes back with false and no save happens.
        if (!draft.TryFix()) return (draft, false);

        var rule = await _masterRepository.GetAsync(draft.MasterId);

        // A rejected version throws before any Update or Add is registered here, so this call
        // saves nothing.
        if (!rule.TryAddNewVersion(draft))
        {
            throw new SaveDraftConflictException();
        }

        _draftRepository.Update(draft);
        _masterRepository.Update(rule);
        var newDraft = _draftRepository.Add(rule.CreateNewDraft());
        await _draftRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

        return (newDraft, true);
    }
}
