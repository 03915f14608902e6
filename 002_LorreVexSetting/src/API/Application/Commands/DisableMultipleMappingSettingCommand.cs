/*
 * Disables a batch of mapping settings inside one draft through a callback run by the application
 * service's Edit. For each requested type/property key, the callback finds the mapping setting in
 * that draft, disables it against the draft, registers the update and collects it. Keys without a
 * setting produce nothing.
 */
namespace LorreVex.Setting.API.Application.Commands;

using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.API.DTO;
using MediatR;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Draft = LorreVex.Setting.Domain.DraftAggregate.Draft;
using MappingSetting = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting;

/// <summary>
/// Holds the draft id and the type and property key pairs whose mapping settings should be
/// disabled.
/// </summary>
public class DisableMultipleMappingSettingCommand : IRequest<IEnumerable<MappingSetting>>
{
    public Guid DraftId { get; set; }
    public IEnumerable<TypeAndPropertyKey> Keys { get; set; }
}

public class DisableMultipleMappingSettingCommandHandler
    : IRequestHandler<DisableMultipleMappingSettingCommand, IEnumerable<MappingSetting>>
{
    private readonly IMappingSettingRepository _mappingSettingRepository;
    private readonly ValidationSettingApplicationService _applicationService;

    public DisableMultipleMappingSettingCommandHandler(
        IMappingSettingRepository mappingSettingRepository,
        ValidationSettingApplicationService applicationService)
    {
        _mappingSettingRepository = mappingSettingRepository ?? throw new ArgumentNullException(nameof(mappingSettingRepository));
        _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
    }

    public async Task<IEnumerable<MappingSetting>> Handle(DisableMultipleMappingSettingCommand request, CancellationToken cancellationToken)
    {
        return await _applicationService.Edit<List<MappingSetting>>(request.DraftId, async (Draft draft) =>
        {
            List<MappingSetting> settings = new ();
            foreach (var typeAndKey in request.Keys)
            {
                var setting = await _mappingSettingRepository.Find(draft.Id, typeAndKey.TypeKey, typeAndKey.PropertyKey);
                // A missing setting is not an error here; for keys [(A,x),(B,y)] where only (A,x)
                // exists, the result holds one setting.
                if (setting != null)
                {
                    setting.Disable(draft);
                    settings.Add(setting);
                    // The handler only registers the update with the repository and does not save
                    // it itself.
                    _mappingSettingRepository.Update(setting);
                }
            }
            // The returned list follows the request's key order and may contain the same key twice
            // if the request repeats it.
            return settings;
        }, cancellationToken);
    }
}
