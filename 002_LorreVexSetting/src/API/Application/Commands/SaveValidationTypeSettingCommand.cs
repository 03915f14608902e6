/*
 * Sets whether an element type is compared within a draft, creating or updating its
 * ElementTypeSetting. Handle passes a callback to the application service's Edit, which supplies
 * the draft. The callback checks that the type key names a known element type, maps IsCompared to
 * an ExecutionType, then finds the setting by draft id and type key. A missing setting is created
 * through ElementTypeSetting.CreateNew with the domain service and added to the repository. An
 * existing one is updated in place and passed to the repository's Update. The callback's result is
 * returned from Handle.
 */
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.Exceptions;
using MediatR;
using Microsoft.Extensions.Logging;

namespace LorreVex.Setting.API.Application.Commands
{
    public class SaveValidationTypeSettingCommand : IRequest<ElementTypeSetting>
    {
        public Guid DraftId { get; set; }
        public string TypeKey { get; set; } = null!;
        /// <summary>
        /// True maps to ExecutionType.Compare, false to ExecutionType.NotCompare.
        /// </summary>
        public bool IsCompared { get; set; }
    }

    public class SaveValidationTypeSettingCommandHandler : IRequestHandler<SaveValidationTypeSettingCommand, ElementTypeSetting>
    {
        private readonly IElementTypeSettingRepository _elementTypeSettingRepository;
        private readonly IElementTypeRepository _elementTypeRepository;
        private readonly ValidationSettingApplicationService _applicationService;
        private readonly ConfigurationDomainService _domainService;
        private readonly ILogger<SaveValidationTypeSettingCommandHandler> _logger;

        public SaveValidationTypeSettingCommandHandler(
            IElementTypeSettingRepository elementTypeSettingRepository,
            IElementTypeRepository elementTypeRepository,
            ValidationSettingApplicationService applicationService,
            ConfigurationDomainService domainService,
            ILogger<SaveValidationTypeSettingCommandHandler> logger)
        {
            _elementTypeSettingRepository = elementTypeSettingRepository ?? throw new System.ArgumentNullException(nameof(elementTypeSettingRepository));
            _elementTypeRepository = elementTypeRepository ?? throw new System.ArgumentNullException(nameof(elementTypeRepository));
            _applicationService = applicationService ?? throw new System.ArgumentNullException(nameof(applicationService));
            _domainService = domainService ?? throw new System.ArgumentNullException(nameof(domainService));
            _logger = logger ?? throw new System.ArgumentNullException(nameof(logger));
        }

        public async Task<ElementTypeSetting> Handle(SaveValidationTypeSettingCommand request, CancellationToken cancellationToken)
        {
            var setting = await _applicationService.Edit<ElementTypeSetting>(request.DraftId,
                async (draft) =>
                {
                    var elementType = await _elementTypeRepository.GetByKeyAsync(request.TypeKey);
                    // An unknown key stops the edit with SettingDomainException before any setting
                    // is looked up or written.
                    if (elementType == null)
                    {
                        throw new SettingDomainException("Unknown element type");
                    }

                    var executionType = request.IsCompared ? ExecutionType.Compare : ExecutionType.NotCompare;

                    // Saving the same type key twice for one draft finds the first record here and
                    // updates it instead of adding another.
                    var typeSetting = await _elementTypeSettingRepository.Find(draft.Id, request.TypeKey);
                    if (typeSetting == null)
                    {
                        // CreateNew is awaited and receives the domain service, while Update on an
                        // existing setting needs only the draft and the execution type.
                        typeSetting = await ElementTypeSetting.CreateNew(draft, request.TypeKey, 
                            executionType, _domainService);

                        _elementTypeSettingRepository.Add(typeSetting);
                    }
                    else
                    {
                        typeSetting.Update(draft, executionType);

                        _elementTypeSettingRepository.Update(typeSetting);
                    }

                    return typeSetting;
                }, cancellationToken);

            return setting;
        }
    }
}
