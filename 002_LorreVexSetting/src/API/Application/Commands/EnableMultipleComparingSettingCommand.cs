/*
 * Enables a batch of comparing settings in one draft, creating any that do not exist yet. Inside
 * the callback passed to the application service's Edit, each type/property key is looked up in
 * the draft. An existing setting is enabled against the draft and registered for update. A missing
 * one is built from the element type's property with Compare execution and default logic data,
 * using the configuration domain service, and added to the repository. Element types are fetched
 * once per type key and reused for the rest of the batch.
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
using ElementType = LorreVex.Setting.Domain.ElementTypeAggregate.ElementType;
using Property = LorreVex.Setting.Domain.ElementTypeAggregate.Property;

/// <summary>
/// Carries the draft id and the type and property key pairs to enable, whether or not a comparing
/// setting already exists for them.
/// </summary>
public class EnableMultipleComparingSettingCommand : IRequest<IEnumerable<ComparingSetting>>
{
    public Guid DraftId { get; set; }
    public IEnumerable<TypeAndPropertyKey> Keys { get; set; }
}

public class EnableMultipleComparingSettingCommandHandler
    : IRequestHandler<EnableMultipleComparingSettingCommand, IEnumerable<ComparingSetting>>
{
    private readonly IComparingSettingRepository _comparingSettingRepository;
    private readonly IElementTypeRepository _elementTypeRepository;
    private readonly ValidationSettingApplicationService _applicationService;
    private readonly ConfigurationDomainService _domainService;

    public EnableMultipleComparingSettingCommandHandler(
        IComparingSettingRepository comparingSettingRepository,
        IElementTypeRepository elementTypeRepository,
        ValidationSettingApplicationService applicationService,
        ConfigurationDomainService domainService)
    {
        _comparingSettingRepository = comparingSettingRepository ?? throw new ArgumentNullException(nameof(comparingSettingRepository));
        _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
        _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
        _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));

    }

    public async Task<IEnumerable<ComparingSetting>> Handle(EnableMultipleComparingSettingCommand request, CancellationToken cancellationToken)
    {
        return await _applicationService.Edit<List<ComparingSetting>>(request.DraftId, async (Draft draft) =>
        {
            // Per-request cache of element types keyed by TypeKey. For keys [(A,x),(A,y),(B,z)]
            // with no existing settings, GetByKeyAsync runs twice, once for A and once for B.
            Dictionary<string, ElementType> types = new();
            List<ComparingSetting> settings = new();
            foreach (var typeAndKey in request.Keys)
            {
                var setting = await _comparingSettingRepository.Find(draft.Id, typeAndKey.TypeKey, typeAndKey.PropertyKey);
                // Only the creation path needs the element type, so keys whose setting already
                // exists never cause a type lookup.
                if (setting == null)
                {
                    if (!types.ContainsKey( typeAndKey.TypeKey ))
                    {
                        types[typeAndKey.TypeKey] = await _elementTypeRepository.GetByKeyAsync(typeAndKey.TypeKey);
                    }
                    // FindProperty resolves the PropertyKey on the cached type; the new setting is
                    // built from that property rather than from the raw key.
                    Property property = types[typeAndKey.TypeKey].FindProperty(typeAndKey.PropertyKey);

                    // New settings start with Compare execution and fresh default logic data, and
                    // creation goes through the domain service, so it is awaited.
                    setting = await ComparingSetting.CreateNew(draft, typeAndKey.TypeKey, property,
                                                               Domain.ComparingSettingAggregate.ExecutionType.Compare,
                                                               new DefaultLogicSettingData(),
                                                               _domainService);
                    _comparingSettingRepository.Add(setting);
                }
                else
                {
                    // An existing setting is re-enabled in place instead of being recreated, so
                    // its current data is kept.
                    setting.Enable(draft);
                    _comparingSettingRepository.Update(setting);
                }
                // Both created and re-enabled settings are collected, so when no exception occurs
                // the result has one entry per key in Keys, in request order.
                settings.Add(setting);
            }
            return settings;
        }, cancellationToken);
    }
}
