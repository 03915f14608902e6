/*
 * Enables a batch of mapping settings in one draft, creating missing ones. Inside the callback run
 * by the application service's Edit, each type/property key is looked up in the draft. An existing
 * setting is enabled and registered for update. A missing one is created from the element type's
 * property with a mapping weight of 1.0, default logic data and the configuration domain service,
 * then added to the repository. Element types are loaded lazily and cached by type key for the
 * duration of the request.
 */
namespace LorreVex.Setting.API.Application.Commands;

using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.MappingSettingAggregate;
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
using MappingSetting = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting;
using ElementType = LorreVex.Setting.Domain.ElementTypeAggregate.ElementType;
using Property = LorreVex.Setting.Domain.ElementTypeAggregate.Property;

/// <summary>
/// Holds the draft id and the type and property key pairs whose mapping settings should end up
/// enabled.
/// </summary>
public class EnableMultipleMappingSettingCommand : IRequest<IEnumerable<MappingSetting>>
{
    public Guid DraftId { get; set; }
    public IEnumerable<TypeAndPropertyKey> Keys { get; set; }
}

public class EnableMultipleMappingSettingCommandHandler
    : IRequestHandler<EnableMultipleMappingSettingCommand, IEnumerable<MappingSetting>>
{
    private readonly IMappingSettingRepository _mappingSettingRepository;
    private readonly IElementTypeRepository _elementTypeRepository;
    private readonly ValidationSettingApplicationService _applicationService;
    private readonly ConfigurationDomainService _domainService;

    public EnableMultipleMappingSettingCommandHandler(
        IMappingSettingRepository mappingSettingRepository,
        IElementTypeRepository elementTypeRepository,
        ValidationSettingApplicationService applicationService,
        ConfigurationDomainService domainService)
    {
        _mappingSettingRepository = mappingSettingRepository ?? throw new ArgumentNullException(nameof(mappingSettingRepository));
        _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
        _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));
    }

    public async Task<IEnumerable<MappingSetting>> Handle(EnableMultipleMappingSettingCommand request, CancellationToken cancellationToken)
    {
        return await _applicationService.Edit<List<MappingSetting>>(request.DraftId, async (Draft draft) =>
        {
            Dictionary<string, ElementType> types = new();
            List<MappingSetting> settings = new();
            foreach (var typeAndKey in request.Keys)
            {
                var setting = await _mappingSettingRepository.Find(draft.Id, typeAndKey.TypeKey, typeAndKey.PropertyKey);
                if (setting == null)
                {
                    // The element type is fetched only the first time its TypeKey needs a new
                    // setting; later keys of the same type reuse the dictionary entry.
                    if (!types.ContainsKey( typeAndKey.TypeKey ))
                    {
                        types[typeAndKey.TypeKey] = await _elementTypeRepository.GetByKeyAsync(typeAndKey.TypeKey);
                    }
                    // The property is resolved on the cached element type so the new setting is
                    // tied to that type's property definition.
                    Property property = types[typeAndKey.TypeKey].FindProperty(typeAndKey.PropertyKey);
                    // Newly created mapping settings get a weight of 1.0 and default logic data;
                    // creation goes through the domain service and is awaited.
                    setting = await MappingSetting.CreateNew(draft, typeAndKey.TypeKey, property, new MappingWeight(1.0M), false, true,
                                                             new DefaultLogicSettingData(),
                                                             _domainService);
                    _mappingSettingRepository.Add(setting);
                }
                else
                {
                    // A setting that already exists is enabled in place, keeping its current
                    // weight and data.
                    setting.Enable(draft);
                    _mappingSettingRepository.Update(setting);
                }
                // Every key adds exactly one entry, created or enabled, so the result matches Keys
                // one to one when no exception is thrown.
                settings.Add(setting);
            }
            return settings;
        }, cancellationToken);
    }
}
