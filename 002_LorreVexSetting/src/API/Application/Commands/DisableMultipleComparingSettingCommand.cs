/*
 * Disables a batch of comparing settings inside one draft. The handler passes a callback to the
 * application service's Edit for the request's draft id. The callback looks up each type/property
 * key in that draft, disables each setting it finds against the draft, registers the change with
 * the repository and returns the settings it changed.
 */
namespace LorreVex.Setting.API.Application.Commands;

using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.API.DTO;
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Draft = LorreVex.Setting.Domain.DraftAggregate.Draft;
using ComparingSetting = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;

/// <summary>
/// Carries the target draft id and the type and property key pairs whose comparing settings should
/// be disabled.
/// </summary>
public class DisableMultipleComparingSettingCommand : IRequest<IEnumerable<ComparingSetting>>
{
    public Guid DraftId { get; set; }
    public IEnumerable<TypeAndPropertyKey> Keys { get; set; }
}

public class DisableMultipleComparingSettingCommandHandler
    : IRequestHandler<DisableMultipleComparingSettingCommand, IEnumerable<ComparingSetting>>
{
    private readonly IComparingSettingRepository _comparingSettingRepository;
    private readonly ValidationSettingApplicationService _applicationService;

    public DisableMultipleComparingSettingCommandHandler(
        IComparingSettingRepository comparingSettingRepository,
        ValidationSettingApplicationService applicationService)
    {
        _comparingSettingRepository = comparingSettingRepository ?? throw new ArgumentNullException(nameof(comparingSettingRepository));
        _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
    }

    public async Task<IEnumerable<ComparingSetting>> Handle(DisableMultipleComparingSettingCommand request, CancellationToken cancellationToken)
    {
        return await _applicationService.Edit<List<ComparingSetting>>(request.DraftId, async (Draft draft) =>
        {
            List<ComparingSetting> settings = new();
            foreach (var typeAndKey in request.Keys)
            {
                // The lookup is scoped to the draft handed to the callback by Edit, not read
                // directly from the request.
                var setting = await _comparingSettingRepository.Find(draft.Id, typeAndKey.TypeKey, typeAndKey.PropertyKey);
                // Keys with no setting in this draft are skipped silently, so the returned list
                // can be shorter than Keys or empty; a key repeated in Keys is looked up and
                // listed again.
                if (setting != null)
                {
                    setting.Disable(draft);
                    settings.Add(setting);
                    // Nothing in this handler saves, so Update only registers the change with the
                    // repository; persisting is left to whatever Edit does after the callback
                    // returns.
                    _comparingSettingRepository.Update(setting);
                }
            }
            // Only the settings that were actually disabled are returned, in the order of their
            // keys in the request.
            return settings;
        }, cancellationToken);
    }
}
