/*
 * Creates or updates the mapping setting for one element-type property inside a draft. Handle
 * hands a callback to the application service's Edit, which supplies the draft. The callback looks
 * up the element type and property and builds the logic data. It then either creates a new
 * MappingSetting and adds it to the repository, or updates the existing one. The setting is keyed
 * by draft id, type key and property key, so saving the same triple again updates it rather than
 * adding a second one. Whatever the callback returns is what Handle returns.
 */
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using MediatR;
using Microsoft.Extensions.Logging;

namespace LorreVex.Setting.API.Application.Commands
{
    public class SaveMappingSettingCommand : IRequest<MappingSetting>
    {
        public Guid DraftId { get; set; }
        public string TypeKey { get; set; } = null!;
        public string PropertyKey { get; set; } = null!;
        public decimal Weight { get; set; }
        public bool Mandatory { get; set; }
        public bool IsEnabled { get; set; }

        /// <summary>
        /// Optional logic. When it is null or Guid.Empty, the setting gets DefaultLogicSettingData
        /// and LogicParameters is ignored.
        /// </summary>
        public Guid? LogicId { get; set; }
        /// <summary>
        /// Must be non-null whenever LogicId is set, because GetLogicSettingData calls Select on
        /// it, and Select throws ArgumentNullException for a null list.
        /// </summary>
        public List<DTO.ParameterValue>? LogicParameters { get; set; }
    }

    public class SaveMappingSettingCommandHandler : IRequestHandler<SaveMappingSettingCommand, MappingSetting>
    {
        private readonly IMappingSettingRepository _mappingSettingRepository;
        private readonly ILogicRepository _logicRepository;
        private readonly IElementTypeRepository _elementTypeRepository;
        private readonly ValidationSettingApplicationService _applicationService;
        private readonly ConfigurationDomainService _domainService;
        private readonly ILogger<SaveMappingSettingCommandHandler> _logger;

        public SaveMappingSettingCommandHandler(
            IMappingSettingRepository mappingSettingRepository,
            ILogicRepository logicRepository,
            IElementTypeRepository elementTypeRepository,
            ValidationSettingApplicationService applicationService,
            ConfigurationDomainService domainService,
            ILogger<SaveMappingSettingCommandHandler> logger)
        {
            _mappingSettingRepository = mappingSettingRepository ?? throw new ArgumentNullException(nameof(mappingSettingRepository));
            _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
            _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
            _applicationService = applicationService ?? throw new ArgumentNullException(nameof(applicationService));
            _domainService = domainService ?? throw new ArgumentNullException(nameof(domainService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<MappingSetting> Handle(SaveMappingSettingCommand request, CancellationToken cancellationToken)
        {
            MappingSetting setting = await _applicationService.Edit<MappingSetting>(request.DraftId,
                async (draft) =>
                {
                    var elementType = await _elementTypeRepository.GetByKeyAsync(request.TypeKey);
                    // CreateNew receives the property object rather than its key, while the update
                    // path does not use the property at all.
                    var property = elementType.FindProperty(request.PropertyKey);

                    // Logic data is built before the existing-setting lookup, so the logic is
                    // loaded and its parameters mapped on both the create and the update path.
                    ILogicSettingData logicData = await GetLogicSettingData(request);

                    var mappingSetting = await _mappingSettingRepository.Find(draft.Id, request.TypeKey, request.PropertyKey);
                    if (mappingSetting == null)
                    {
                        mappingSetting = await MappingSetting.CreateNew(draft, 
                            request.TypeKey, property, 
                            new MappingWeight(request.Weight), 
                            request.Mandatory, request.IsEnabled, 
                            logicData,
                            _domainService);

                        _mappingSettingRepository.Add(mappingSetting);
                    }
                    else
                    {
                        // Type and property are not passed here, since they are part of the lookup
                        // key that just matched; only weight, flags and logic are supplied.
                        mappingSetting.Update(draft, new MappingWeight(request.Weight), 
                            request.Mandatory, request.IsEnabled, logicData);

                        _mappingSettingRepository.Update(mappingSetting);
                    }

                    return mappingSetting;
                }, cancellationToken);

            return setting;
        }

        private async Task<ILogicSettingData> GetLogicSettingData(SaveMappingSettingCommand command)
        {
            ILogicSettingData logicData;
            // GetValueOrDefault turns a null LogicId into Guid.Empty, so null and an explicit
            // empty id both take the default branch. For example, LogicId = null yields
            // DefaultLogicSettingData without calling the logic repository.
            if (command.LogicId.GetValueOrDefault() != Guid.Empty)
            {
                var logic = await _logicRepository.GetAsync(command.LogicId!.Value);

                // Each DTO parameter is mapped to a ParameterValueData holding its name and value.
                var parameterValues = command.LogicParameters!.Select(x => 
                    new ParameterValueData(x.ParameterName, x.Value));

                logicData = new LogicSettingData(logic, parameterValues);
            }
            else
            {
                logicData = new DefaultLogicSettingData();
            }

            return logicData;
        }
    }
}
