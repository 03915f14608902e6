/*
 * Creates or updates whether grouping is enabled for one property of an element type within a
 * draft. Inside the application service's Edit callback, it resolves the element type and
 * property, then looks up an existing grouping setting by draft, type key and property key. A
 * missing setting is created through the domain service with the requested flag and four default
 * logic settings, then added. An existing setting only has Enable or Disable applied against the
 * draft, so any logic it already holds is left alone.
 */
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using MediatR;
using Microsoft.Extensions.Logging;

namespace LorreVex.Setting.API.Application.Commands
{
    public class SaveGroupingSettingCommand : IRequest<GroupingSetting>
    {
        public Guid DraftId { get; set; }
        /// <summary>
        /// Defaulting to null! satisfies the non-nullable type while leaving the real value to
        /// whatever populates the command; the handler expects it set.
        /// </summary>
        public string TypeKey { get; set; } = null!;
        public string PropertyKey { get; set; } = null!;
        public bool IsEnabled { get; set; }
    }

    public class SaveGroupingSettingCommandHandler : IRequestHandler<SaveGroupingSettingCommand, GroupingSetting>
    {
        private readonly IGroupingSettingRepository _groupingSettingRepository;
        private readonly ISimpleGroupingLogicRepository _simpleLogicRepository;
        private readonly IElementTypeRepository _elementTypeRepository;
        private readonly ValidationSettingApplicationService _applicationService;
        private readonly ConfigurationDomainService _domainService;
        private readonly ILogger<SaveGroupingSettingCommandHandler> _logger;

        public SaveGroupingSettingCommandHandler(
            IGroupingSettingRepository groupingSettingRepository,
            ISimpleGroupingLogicRepository simpleLogicRepository,
            IElementTypeRepository elementTypeRepository,
            ValidationSettingApplicationService settingService,
            ConfigurationDomainService domainService,
            ILogger<SaveGroupingSettingCommandHandler> logger)
        {
            _groupingSettingRepository = groupingSettingRepository ?? throw new ArgumentNullException(nameof(groupingSettingRepository));
            _simpleLogicRepository = simpleLogicRepository ?? throw new ArgumentNullException(nameof(simpleLogicRepository));
            _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
            _applicationService = settingService ?? throw new ArgumentNullException(nameof(settingService));
            _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<GroupingSetting> Handle(SaveGroupingSettingCommand request, CancellationToken cancellationToken)
        {   
            // Edit supplies the draft for DraftId and returns the setting the callback produces.
            var setting = await _applicationService.Edit<GroupingSetting>(request.DraftId,
                async (draft) =>
                {
                    var elementType = await _elementTypeRepository.GetByKeyAsync(request.TypeKey);
                    // The property comes from the element type found by TypeKey and is only used
                    // when a setting has to be created.
                    var property = elementType.FindProperty(request.PropertyKey);

                    // Declared nullable because the lookup returns null when the draft has no
                    // grouping setting for this type and property.
                    GroupingSetting? groupingSetting = await _groupingSettingRepository.Find(draft.Id, request.TypeKey, request.PropertyKey);
                    if (groupingSetting == null)
                    {
                        // A new setting starts with DefaultLogicSettingData in all four logic
                        // positions; this command has no way to supply other logic.
                        groupingSetting = await GroupingSetting.CreateNew(draft, request.TypeKey, property, 
                            request.IsEnabled,
                            new DefaultLogicSettingData(),
                            new DefaultLogicSettingData(),
                            new DefaultLogicSettingData(),
                            new DefaultLogicSettingData(),
                            _domainService);

                        _groupingSettingRepository.Add(groupingSetting);
                    }
                    else
                    {
                        // For an existing setting the flag is applied through Enable or Disable
                        // with the draft, rather than set directly.
                        if (request.IsEnabled)
                        {
                            groupingSetting.Enable(draft);
                        }
                        else
                        {
                            groupingSetting.Disable(draft);
                        }

                        // The changed setting is marked for update here; this handler makes no
                        // save call itself.
                        _groupingSettingRepository.Update(groupingSetting);
                    }

                    return groupingSetting;
                }, cancellationToken);

            return setting;
        }
    }
}
