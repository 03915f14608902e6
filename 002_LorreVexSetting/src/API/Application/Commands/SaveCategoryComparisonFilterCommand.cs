/*
 * Creates or updates the enabled flag of a category comparison filter for a draft. The work runs
 * inside the application service's Edit callback: the filter is looked up by draft id, type key
 * and category, then either created through the domain service and added, or updated against the
 * draft and marked for update. The domain entity the callback returns is passed back to the caller
 * unchanged.
 */
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.DomainService;
using MediatR;
using System;
using System.Threading;
using System.Threading.Tasks;
using LorreVex.Setting.API.Application.ApplicationServices;
using Microsoft.Extensions.Logging;

namespace LorreVex.Setting.API.Application.Commands
{
    /// <summary>
    /// TypeKey and Category together identify the filter within the draft; IsEnabled is the value
    /// to store.
    /// </summary>
    public class SaveCategoryComparisonFilterCommand : IRequest<CategoryComparisonFilter>
    {
        public Guid DraftId { get; set; }
        public string TypeKey { get; set; }
        public string Category { get; set; }
        public bool IsEnabled { get; set; }
    }

    public class SaveCategoryComparisonFilterCommandHandler
        : IRequestHandler<SaveCategoryComparisonFilterCommand, CategoryComparisonFilter>
    {
        private readonly ICategoryComparisonFilterRepository _categoryComparisonFilterRepository;
        private readonly ValidationSettingApplicationService _applicationService;
        private readonly ConfigurationDomainService _domainService;
        private readonly ILogger<SaveCategoryComparisonFilterCommandHandler> _logger;

        public SaveCategoryComparisonFilterCommandHandler(
            ICategoryComparisonFilterRepository categoryComparisonFilterRepository,
            ValidationSettingApplicationService settingService,
            ConfigurationDomainService configurationDomainService,
            ILogger<SaveCategoryComparisonFilterCommandHandler> logger)
        {
            _categoryComparisonFilterRepository = categoryComparisonFilterRepository ?? throw new ArgumentNullException(nameof(categoryComparisonFilterRepository));
            _applicationService = settingService ?? throw new ArgumentNullException(nameof(settingService));
            _domainService = configurationDomainService ?? throw new ArgumentNullException(nameof(configurationDomainService));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
        }

        public async Task<CategoryComparisonFilter> Handle(SaveCategoryComparisonFilterCommand request, CancellationToken cancellationToken)
        {
            // Edit supplies the draft for DraftId and returns whatever the callback returns.
            var filter = await _applicationService.Edit<CategoryComparisonFilter>(request.DraftId, async draft =>
            {
                // The lookup decides between creating and updating, so at most one filter is kept
                // for each draft, type key and category through this path.
                var filter = await _categoryComparisonFilterRepository.Find(draft.Id, request.TypeKey, request.Category);
                if (filter == null)
                {
                    // A new filter needs the draft and the domain service as well as the key
                    // fields; creation is asynchronous and may throw before anything is added.
                    filter = await CategoryComparisonFilter.CreateNew(
                        draft,
                        request.TypeKey,
                        request.Category,
                        request.IsEnabled,
                        _domainService);
                    // The new filter is only registered with the repository here; this handler has
                    // no save call of its own.
                    _categoryComparisonFilterRepository.Add(filter);
                }
                else
                {
                    // An existing filter gets the draft passed along with the new flag, so the
                    // change is tied to that draft.
                    filter.Update(draft, request.IsEnabled);
                    _categoryComparisonFilterRepository.Update(filter);
                }
                // The same entity instance is returned whether it was created or updated.
                return filter;
            }, cancellationToken);
            return filter;
        }
    }
}
