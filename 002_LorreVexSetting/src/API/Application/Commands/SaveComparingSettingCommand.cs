/*
 * Creates or updates how one property of an element type is compared within a draft. Inside the
 * application service's Edit callback, the handler resolves the element type and property, turns
 * the optional logic id and parameters into logic setting data, and parses the execution type from
 * its display name. It then looks up an existing comparing setting for the draft, type key and
 * property key, and either creates one through the domain service and adds it, or updates the
 * existing one. The resulting domain entity is returned.
 */
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.LogicAggregate;
using MediatR;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using LorreVex.Share.Domain;
using LorreVex.Setting.API.Application.ApplicationServices;
using Microsoft.Extensions.Logging;
using ComparingSetting = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;
using ParameterValue = LorreVex.Setting.API.DTO.ParameterValue;

namespace LorreVex.Setting.API.Application.Commands
{
    /// <summary>
    /// ExecutionType is a display name, not a numeric value; a null or empty LogicId selects
    /// default logic.
    /// </summary>
    public class SaveComparingSettingCommand : IRequest<ComparingSetting>
    {
        public Guid DraftId { get; set; }
        public string TypeKey { get; set; }
        public string PropertyKey { get; set; }
        public string ExecutionType { get; set; }
        public Guid? LogicId { get; set; }
        public List<ParameterValue> LogicParameters { get; set; }
    }

    public class SaveComparingSettingCommandHandler : IRequestHandler<SaveComparingSettingCommand, ComparingSetting>
    {
        private readonly IComparingSettingRepository _comparingSettingRepository;
        private readonly ILogicRepository _logicRepository;
        private readonly IElementTypeRepository _elementTypeRepository;
        private readonly ValidationSettingApplicationService _applicationService;
        private readonly ConfigurationDomainService _domainService;
        private readonly ILogger<SaveComparingSettingCommandHandler> _logger;

        public SaveComparingSettingCommandHandler(
            IComparingSettingRepository comparingSettingRepository,
            ILogicRepository logicRepository,
            IElementTypeRepository elementTypeRepository,
            ValidationSettingApplicationService settingService,
            ConfigurationDomainService configurationDomainService,
            ILogger<SaveComparingSettingCommandHandler> logger)
        {
            _comparingSettingRepository = comparingSettingRepository ?? throw new ArgumentNullException(nameof(comparingSettingRepository));
            _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
            _elementTypeRepository = elementTypeRepository ?? throw new ArgumentNullException(nameof(elementTypeRepository));
            _applicationService = settingService ?? throw new ArgumentNullException(nameof(settingService));
            _domainService = configurationDomainService ?? throw new ArgumentNullException(nameof(configurationDomainService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<ComparingSetting> Handle(SaveComparingSettingCommand request, CancellationToken cancellationToken)
        {
            // Edit provides the draft for DraftId, and the value the callback returns becomes the
            // handler's result.
            var comparingSetting = await _applicationService.Edit<ComparingSetting>(request.DraftId, async draft =>
            {
                var type = await _elementTypeRepository.GetByKeyAsync(request.TypeKey);
                // The property is resolved from the element type and is needed only when a new
                // setting is created; an update uses just the keys.
                var property = type.FindProperty(request.PropertyKey);
                // Logic data is built before the lookup, so a given logic id is loaded even when
                // the request ends in an update.
                var logicData = await GetLogicSettingData(request);
                // Parsing goes by display name, so the request string has to match an
                // ExecutionType display name.
                var executionType = Enumeration.FromDisplayName<ExecutionType>(request.ExecutionType);
                // Settings are keyed by draft, type key and property key; the match decides
                // between creating and updating.
                var comparingSetting = await _comparingSettingRepository.Find(draft.Id, request.TypeKey, request.PropertyKey);
                if (comparingSetting == null)
                {
                    comparingSetting = await ComparingSetting.CreateNew(
                        draft,
                        request.TypeKey,
                        property,
                        executionType,
                        logicData,
                        _domainService);
                    _comparingSettingRepository.Add(comparingSetting);
                }
                else
                {
                    // An update replaces both the execution type and the logic data in one call,
                    // with the draft passed along.
                    comparingSetting.Update(draft, executionType, logicData);
                    _comparingSettingRepository.Update(comparingSetting);
                }
                return comparingSetting;
            }, cancellationToken);
            return comparingSetting;
        }

        /// <summary>
        /// Maps the request's logic fields to logic setting data: a LogicId that is null or
        /// Guid.Empty gives DefaultLogicSettingData, and any other id loads that logic and pairs it
        /// with the supplied parameters.
        /// </summary>
        private async Task<ILogicSettingData> GetLogicSettingData(SaveComparingSettingCommand command)
        {
            if (command.LogicId.GetValueOrDefault() != default)
            {
                var logic = await _logicRepository.GetAsync(command.LogicId.Value);
                // With a non-empty LogicId, LogicParameters must not be null, since Select on null
                // throws ArgumentNullException. The projection is lazy, so parameters are only
                // read when LogicSettingData enumerates them.
                var logicParameters = command.LogicParameters.Select(x => new ParameterValueData(x.ParameterName, x.Value));
                return new LogicSettingData(logic, logicParameters);
            }

            return new DefaultLogicSettingData();
        }
    }
}
