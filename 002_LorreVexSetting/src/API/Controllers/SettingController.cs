/*
 * Exposes HTTP endpoints under api/v1/settings for reading, editing, exporting and importing
 * validation configurations and their drafts. Reads go to the query services, the exporter or the
 * database context directly, while every change is sent as a command through the mediator, in most
 * cases with the host's stopping token so shutdown can cancel it. Export endpoints hand their work
 * to the configuration file exporter, turning a null result into 404 and any exception into a
 * logged 400. Draft edits are stored as numbered events, and the event endpoints derive the
 * current, undoable and redoable lists from the draft's current sequence number.
 */
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using LorreVex.Setting.API.Application.Commands;
using LorreVex.Setting.API.Application.ConfigurationFile;
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Infrastructure;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace LorreVex.Setting.API.Controllers
{
    /// <summary>
    /// All action routes below are relative to this prefix; for example, the draft state endpoint
    /// is GET api/v1/settings/draft/{id}.
    /// </summary>
    [Route("api/v1/settings")]
    public class SettingController : Controller
    {
        /// <summary>
        /// Supplies ApplicationStopping, which is passed with most mediator sends so that command
        /// handling is cancelled once the host begins shutting down; the two import endpoints send
        /// without it.
        /// </summary>
        private readonly IHostApplicationLifetime _lifetime;
        /// <summary>
        /// Dispatches every write to its command handler; no action here saves through the context
        /// itself.
        /// </summary>
        private readonly IMediator _mediator;
        private readonly ILogger<SettingController> _logger;
        /// <summary>
        /// Read side for per-draft snapshot data (element types, mapping, grouping, comparing and
        /// category filters), each looked up by draft id and an optional revision.
        /// </summary>
        private readonly ISnapshotQueries _snapshotQueries;
        private readonly IValidationSettingQueries _validationSettingQueries;
        /// <summary>
        /// Used directly for draft lookups, event history and the logic table, so these reads do
        /// not go through the query services.
        /// </summary>
        private readonly SettingContext _context;
        /// <summary>
        /// Builds zip or single-file downloads and revision sets, either from fixed versions or
        /// from draft id and revision pairs.
        /// </summary>
        private readonly ConfigurationFileExporter _configurationFileExporter;

        /// <summary>
        /// Every dependency is required, so a missing registration surfaces as
        /// ArgumentNullException when the controller is created rather than later inside an action.
        /// </summary>
        public SettingController(
            IHostApplicationLifetime lifetime,
            IMediator mediator,
            ILogger<SettingController> logger,
            ISnapshotQueries snapshotQueries,
            IValidationSettingQueries validationSettingQueries,
            SettingContext context,
            ConfigurationFileExporter configurationFileExporter)
        {
            _lifetime = lifetime ?? throw new ArgumentNullException(nameof(lifetime));
            _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
            _logger = logger ?? throw new ArgumentNullException(nameof(logger));
            _snapshotQueries = snapshotQueries ?? throw new ArgumentNullException(nameof(snapshotQueries));
            _validationSettingQueries = validationSettingQueries ?? throw new ArgumentNullException(nameof(validationSettingQueries));
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _configurationFileExporter = configurationFileExporter ?? throw new ArgumentNullException(nameof(configurationFileExporter));
        }

        /// <summary>
        /// Returns summary entries for all configurations; an empty result is still returned as
        /// 200.
        /// </summary>
        [Route("configurations")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ValidationConfigrationSummary>), 200)]
        public async Task<ActionResult> GetConfigurations()
        {
            var configurations = await _validationSettingQueries.GetValidationConfigrationSummaries();
            return Ok(configurations);
        }

        /// <summary>
        /// Each artifact (validation setting, extraction settings for the first and second model,
        /// customize utility and parameter file) is selected by an optional draft id and an
        /// optional revision, and the pair is passed to the exporter as one tuple.
        /// </summary>
        [Route("configurations/{configurationId}/revision")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<DraftRevisionSet>), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetRevision(
            [FromRoute]Guid configurationId,
            [FromQuery]Guid? validationSettingDraftId,
            [FromQuery]Guid? extractionSettingDraftIdForFirstModel,
            [FromQuery]Guid? extractionSettingDraftIdForSecondModel,
            [FromQuery]Guid? customizeUtilityDraftId,
            [FromQuery]Guid? parameterFileDraftId,
            [FromQuery]int? validationSettingDraftRevision,
            [FromQuery]int? extractionSettingDraftRevisionForFirstModel,
            [FromQuery]int? extractionSettingDraftRevisionForSecondModel,
            [FromQuery]int? customizeUtilityDraftRevision,
            [FromQuery]int? parameterFileDraftRevision)
        {
            // Keeping id and revision together in a tuple ties each revision to its own artifact's
            // draft, so the exporter never has to match them up by position.
            var revisions = await _configurationFileExporter.GetRevisions(
                configurationId,
                (validationSettingDraftId, validationSettingDraftRevision),
                (extractionSettingDraftIdForFirstModel, extractionSettingDraftRevisionForFirstModel),
                (extractionSettingDraftIdForSecondModel, extractionSettingDraftRevisionForSecondModel),
                (customizeUtilityDraftId, customizeUtilityDraftRevision),
                (parameterFileDraftId, parameterFileDraftRevision));
            // The exporter reports an unknown configuration or an unresolvable set with null,
            // which is mapped to 404.
            if (revisions is null) return NotFound();
            return Ok(revisions);
        }


        /// <summary>
        /// Exports fixed versions as a zip named customize.zip, with one optional version number
        /// per artifact.
        /// </summary>
        [Route("export/{configurationId}")]
        [HttpGet]
        [ProducesResponseType(typeof(FileStreamResult), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> Export(
            [FromRoute]Guid configurationId,
            [FromQuery]int? validationSettingVersion,
            [FromQuery]int? firstModelExtractionSettingVersion,
            [FromQuery]int? secondModelExtractionSettingVersion,
            [FromQuery]int? customizeUtilityVersion,
            [FromQuery]int? parameterFileVersion)
        {
            // Failures are reported as 400 rather than propagated, so clients see a bad request
            // instead of a server error.
            try
            {
                var export = await _configurationFileExporter.Export(
                    configurationId,
                    validationSettingVersion,
                    firstModelExtractionSettingVersion,
                    secondModelExtractionSettingVersion,
                    customizeUtilityVersion,
                    parameterFileVersion);
                // The null check runs inside the try but throws nothing, so a missing export stays
                // 404 and is never turned into 400.
                if (export is null) return NotFound();
                return File(export, "application/zip", "customize.zip");
            }
            catch (Exception ex)
            {
                // Only the exception message goes into the log entry; the exception object and its
                // stack trace are not attached.
                _logger.LogError("Failed to export configuration: {Message}", ex.Message);
                return BadRequest();
            }
        }

        /// <summary>
        /// Uses the same response handling as Export, but each artifact is chosen by a draft id and
        /// revision tuple instead of a fixed version number.
        /// </summary>
        [Route("draft/export/{configurationId}")]
        [HttpGet]
        [ProducesResponseType(typeof(FileStreamResult), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> ExportDraft(
            [FromRoute]Guid configurationId,
            [FromQuery]Guid? validationSettingDraftId,
            [FromQuery]Guid? extractionSettingDraftIdForFirstModel,
            [FromQuery]Guid? extractionSettingDraftIdForSecondModel,
            [FromQuery]Guid? customizeUtilityDraftId,
            [FromQuery]Guid? parameterFileDraftId,
            [FromQuery]int? validationSettingDraftRevision,
            [FromQuery]int? extractionSettingDraftRevisionForFirstModel,
            [FromQuery]int? extractionSettingDraftRevisionForSecondModel,
            [FromQuery]int? customizeUtilityDraftRevision,
            [FromQuery]int? parameterFileDraftRevision)
        {
            try
            {
                var export = await _configurationFileExporter.ExportDraft(
                    configurationId,
                    (validationSettingDraftId, validationSettingDraftRevision),
                    (extractionSettingDraftIdForFirstModel, extractionSettingDraftRevisionForFirstModel),
                    (extractionSettingDraftIdForSecondModel, extractionSettingDraftRevisionForSecondModel),
                    (customizeUtilityDraftId, customizeUtilityDraftRevision),
                    (parameterFileDraftId, parameterFileDraftRevision));
                if (export is null) return NotFound();
                // Uses the same file name as the fixed-version export, so the two downloads cannot
                // be told apart by name.
                return File(export, "application/zip", "customize.zip");
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to export configuration: {Message}", ex.Message);
                return BadRequest();
            }
        }

        /// <summary>
        /// Returns only the customize utility of one draft, as a single file named
        /// customize_utility.rb rather than a zip.
        /// </summary>
        [Route("draft/exportCustomizeUtility/{configurationId}")]
        [HttpGet]
        [ProducesResponseType(typeof(FileStreamResult), 200)]
        [ProducesResponseType(404)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> ExportCustomizeUtility(
            [FromRoute]Guid configurationId,
            [FromQuery]Guid? customizeUtilityDraftId,
            [FromQuery]int? customizeUtilityDraftRevision)
        {
            try
            {
                var export = await _configurationFileExporter.ExportCustomizeUtility(
                    configurationId,
                    (customizeUtilityDraftId, customizeUtilityDraftRevision));
                if (export is null) return NotFound();
                // The application/octet-stream type makes browsers treat the script as a download
                // instead of displaying it.
                return File(export, "application/octet-stream", "customize_utility.rb");
            }
            catch (Exception ex)
            {
                _logger.LogError("Failed to export configuration: {Message}", ex.Message);
                return BadRequest();
            }
        }

        /// <summary>
        /// Works in two steps in a fixed order: the import command creates the configuration, then
        /// a validation setting draft is created for the ValidationSettingId that the import
        /// returns. The second step depends on that id, so the two sends cannot be reordered or run
        /// in parallel.
        /// </summary>
        [Route("import")]
        [HttpPost]
        [ProducesResponseType(typeof(IEnumerable<ValidationConfiguration>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> UploadCutomizeTable(
            IFormFile file,
            [FromQuery]string name,
            [FromQuery]string comment)
        {
            var configuration = await _mediator.Send(new ImportSettingCommand(file, name, comment));
            var draftResult = await _mediator.Send(new CreateValidationSettingDraftCommand() { Id = configuration.ValidationSettingId });
            // A null draft result gives 400 after the import command has already been sent;
            // nothing in this action reverses the import.
            if (draftResult is null) return BadRequest();
            // The new draft is attached to the returned configuration so the client receives both
            // in one response.
            configuration.ValidationSettingDraft = draftResult.CommandResult;
            return Ok(configuration);
        }

        /// <summary>
        /// Works like the single-table import, but takes the customize table and the parameter file
        /// as two uploads and passes empty strings for name and comment.
        /// </summary>
        [Route("importFiles")]
        [HttpPost]
        [ProducesResponseType(typeof(IEnumerable<ValidationConfiguration>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> UploadSettingFiles(
            IFormFile customizeTable,
            IFormFile parameterFile)
        {
            // The using declarations keep both streams open until the method returns, so they stay
            // readable through both mediator sends and are disposed afterwards; a handler cannot
            // keep them for later use.
            using var customizeTableStream = customizeTable.OpenReadStream();
            using var parameterFileStream = parameterFile.OpenReadStream();
            var configuration = await _mediator.Send(new ImportSettingFilesCommand(customizeTableStream, parameterFileStream, "", ""));
            var draftResult = await _mediator.Send(new CreateValidationSettingDraftCommand() { Id = configuration.ValidationSettingId });
            if (draftResult is null) return BadRequest();
            configuration.ValidationSettingDraft = draftResult.CommandResult;
            return Ok(configuration);
        }

        /// <summary>
        /// The request body is passed to the handler as received; a null handler result maps to
        /// 404, otherwise the CommandResult is returned.
        /// </summary>
        [Route("validation/draft")]
        [HttpPost]
        [ProducesResponseType(typeof(Draft), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> CreateValidationSettingDraft([FromBody] CreateValidationSettingDraftCommand command)
        {
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            if (result is null) return NotFound();
            return Ok(result.CommandResult);
        }

        /// <summary>
        /// Looks up the draft content saved as the given fixed version of a validation setting
        /// master; returns 404 when that version does not exist.
        /// </summary>
        [Route("validation/{masterId}/versions/{version}")]
        [HttpGet]
        [ProducesResponseType(typeof(Draft), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetValidationSettingFixedVersion([FromRoute] Guid masterId, [FromRoute] int version)
        {
            var result = await _validationSettingQueries.GetDraftOfSpecifiedVersion(masterId, version);
            if (result is null) return NotFound();
            return Ok(result);
        }
        /// <summary>
        /// Reads the draft entity directly. FindAsync returns an entity already tracked by this
        /// context without querying, and otherwise queries by primary key.
        /// </summary>
        [Route("draft/{id}")]
        [HttpGet]
        [ProducesResponseType(typeof(Draft), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetDraftState([FromRoute]Guid id)
        {
            var draft = await _context.Drafts.FindAsync(id);
            if (draft is null) return NotFound();

            // Mapping to the Draft DTO keeps the entity itself out of the response.
            var dto = new Draft(draft);
            return Ok(dto);
        }

        /// <summary>
        /// Asks the command handler to add a revision to the draft and returns the revised draft as
        /// a DTO; a null result from the handler gives 404.
        /// </summary>
        [Route("draft/{id}/revision")]
        [HttpPut]
        [ProducesResponseType(typeof(Draft), 200)]
        public async Task<ActionResult> AddNewRevision([FromRoute] Guid id)
        {
            var command = new AddNewRevisionCommand() { DraftId = id };
            var revised = await _mediator.Send(command, _lifetime.ApplicationStopping);
            if (revised is null) return NotFound();
            return Ok(new Draft(revised));
        }


        /// <summary>
        /// Sends the draft/fix command and returns its CommandResult with status 200; no not-found
        /// branch exists here.
        /// </summary>
        [Route("draft/fix")]
        [HttpPut]
        [ProducesResponseType(typeof(SaveDraftResult), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveValidationSetting([FromBody] SaveValidationSettingDraftCommand command)
        {
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(result.CommandResult);
        }
        //CRUD Element Type Setting
        [Route("validation/draft/{draftId}/types")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ElementTypeSetting>), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetValidationTypeSettings(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision)
        {
            // The optional revision is passed through unchanged, and a null or empty result gives
            // 404, the same response as for an unknown draft.
            var results = await _snapshotQueries.SearchElementTypeSettingSnapshot(draftId, revision);
            if (results == null || results.Any() == false) return NotFound();

            // Each snapshot is projected to the ElementTypeSetting DTO; the projection is deferred
            // and runs when the response is serialized.
            return Ok(results.Select(x => new ElementTypeSetting(x)));
        }

        [Route("validation/draft/types")]
        [HttpPost]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveValidationTypeSetting([FromBody] SaveValidationTypeSettingCommand command)
        {
            // The handler returns the saved entity, which is wrapped in the DTO for the response.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(new ElementTypeSetting(result));
        }

        //CRUD Mapping Setting
        [Route("validation/draft/{draftId}/mappingSettings")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<MappingSetting>), 200)]
        [ProducesResponseType(typeof(MappingSetting), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetMappingSettings(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision,
            [FromQuery] string typeKey,
            [FromQuery] string? propertyKey)
        { 
            // typeKey is checked first because both branches filter by it; a blank or
            // whitespace-only value gives 400 before any query runs.
            if(string.IsNullOrWhiteSpace(typeKey)) return BadRequest("typeKey is required.");

            // Without propertyKey, every mapping setting of the type is returned as a list; with
            // it, a single object. For example, typeKey=T alone yields a list, while
            // typeKey=T&propertyKey=P yields one MappingSetting or 404.
            if (string.IsNullOrWhiteSpace(propertyKey))
            {
                var snapshots = await _snapshotQueries.SearchMappingSettingSnapshot(draftId, revision, typeKey);
                // An empty list is reported as 404 rather than as an empty 200.
                if (snapshots == null || snapshots.Any() == false) return NotFound();

                return Ok(snapshots.Select(x => new MappingSetting(x)));
            }
            else
            {
                var model = await _snapshotQueries.FindMappingSettingSnapshot(draftId, revision, typeKey, propertyKey);
                if (model == null) return NotFound();
                return Ok(new MappingSetting(model));
            }
        }

        [Route("validation/draft/{draftId}/mappingSettingLogicSnippets")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<LogicSnippet>), 200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetMappingSettingLogicSnippets(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision,
            [FromQuery] string typeKey)
        {
            // Builds one logic snippet per enabled mapping setting of the type in two passes:
            // first the settings with a defined logic or a raw snippet, then the settings that use
            // the default logic. For example, enabled settings A (defined), B (default) and C
            // (raw) yield A, C, B, and disabled settings yield nothing. There is no 404 branch, so
            // an empty search result returns an empty list.
            if (string.IsNullOrWhiteSpace(typeKey)) return BadRequest("typeKey is required.");

            // Collects the snippets from both passes in the order they are added.
            var snippets = new List<LogicSnippet>();

            //定義済みロジックを展開したスニペットを作る
            var mappingSettings = await _snapshotQueries.SearchMappingSettingSnapshot(draftId, revision, typeKey);
            // Every enabled setting is kept here, whatever its mode; the mode is decided per
            // setting in the switch below.
            var definedModeDefs = mappingSettings
                .Where(x => x.IsEnabled);

            foreach (var def in definedModeDefs)
            {
                switch (def.Logic.Mode)
                {
                    // Default-mode settings are skipped in this pass and handled in the second
                    // one, which looks up their logic in one batch by target type.
                    case var mode when mode == LogicSettingMode.Default.Id:
                        break;
                    case var mode when mode == LogicSettingMode.DefinedLogic.Id:
                        // Looks up the logic entity by the id stored on the setting, issuing a
                        // separate query for each setting in this mode.
                        var logicEntity = _context.Logics.FirstOrDefault(x => x.Id == def.Logic.LogicId)!;
                        // The setting's parameters become name and value pairs, which Serialize
                        // uses to produce this setting's logic text.
                        var parameters = def.Logic.Parameters.Select(x => (x.Name, x.Value));
                        snippets.Add(new LogicSnippet(def.PropertyKey, logicEntity.Serialize(parameters).Logic));
                        break;
                    case var mode when mode == LogicSettingMode.RawSnippet.Id:
                        // A raw snippet is used exactly as stored on the setting.
                        snippets.Add(new LogicSnippet(def.PropertyKey, def.Logic.RawSnippet));
                        break;
                    default:
                        // Any mode other than the three known ones aborts the whole request with
                        // an exception.
                        throw new Exception();
                }
            }

            //デフォルトロジックを使うように定義されている定義を展開したスニペットを作る
            var defaultModeDefs = mappingSettings
                .Where(x => x.IsEnabled)
                .Where(x => x.Logic.Mode == LogicSettingMode.Default.Id);

            // Holds the distinct target types of the default-mode settings, so only the default
            // logics actually needed are kept.
            var targetTypes = new HashSet<int>(defaultModeDefs.Select(x => x.Logic.TargetType));
            // The database filters on IsDefault; ToList then loads those rows, and the category
            // and target-type checks run in memory. ToDictionary requires at most one default
            // Score logic per target type, and a second one throws ArgumentException.
            var defaultLogics = _context.Logics
                .Where(x => x.IsDefault)
                .ToList()
                .Where(x => x.Category == LogicCategory.Score && targetTypes.Contains(x.TargetType.Id))
                .ToDictionary(x => x.TargetType.Id, x => x.Serialize(forceSerializeDefaultLogic: true).Logic);
            // Each default-mode setting takes the serialized default logic of its target type. A
            // target type with no default Score logic makes the indexer throw KeyNotFoundException
            // when AddRange enumerates this sequence.
            var defaultSnippets = defaultModeDefs.Select(x => new LogicSnippet(x.PropertyKey, defaultLogics[x.Logic.TargetType]));

            snippets.AddRange(defaultSnippets);

            return Ok(snippets);
        }

        [Route("validation/draft/mappingSettings")]//Mapping définitions
        [HttpPut]
        [ProducesResponseType(typeof(MappingSetting), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveMappingSetting([FromBody] SaveMappingSettingCommand command)
        {
            // The handler returns the saved mapping setting entity, which is mapped to the DTO.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(new MappingSetting(result));
        }

        [Route("validation/draft/mappingSettings/disable")]//Mapping définitions
        [HttpPut]
        [ProducesResponseType(typeof(IEnumerable<MappingSetting>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> DisableMultipleMappingSettings([FromBody] DisableMultipleMappingSettingCommand command)
        {
            // Disables several mapping settings with one command and returns every setting the
            // handler reports back, each as a DTO.
            var results = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(results.Select(x => new MappingSetting(x)));
        }
        [Route("validation/draft/mappingSettings/enable")]//Mapping définitions
        [HttpPut]
        [ProducesResponseType(typeof(IEnumerable<MappingSetting>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> EableMultipleMappingSettings([FromBody] EnableMultipleMappingSettingCommand command)
        {
            // Counterpart of the disable endpoint, with the same request and response shape.
            var results = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(results.Select(x => new MappingSetting(x)));
        }

        //CRUD Grouping Setting
        [Route("validation/draft/{draftId}/groupingSettings")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<GroupingSetting>), 200)]
        [ProducesResponseType(typeof(GroupingSetting), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetGroupingSetting(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision,
            [FromQuery] string typeKey,
            [FromQuery] string? propertyKey)
        {
            // Uses the same typeKey rule and the same list-or-single branching on propertyKey as
            // the mapping setting read.
            if (string.IsNullOrWhiteSpace(typeKey)) return BadRequest("typeKey is required.");

            if (string.IsNullOrWhiteSpace(propertyKey))
            {
                var snapshots = await _snapshotQueries.SearchGroupingSettingSnapshot(draftId, revision, typeKey);
                // An empty list gives 404 here as well.
                if (snapshots == null || snapshots.Any() == false) return NotFound();

                return Ok(snapshots.Select(x => new GroupingSetting(x)));
            }
            else
            {
                var model = await _snapshotQueries.FindGroupingSettingSnapshot(draftId, revision, typeKey, propertyKey);
                if (model == null) return NotFound();
                return Ok(new GroupingSetting(model));
            }
        }

        [Route("validation/draft/groupingSettings")]
        [HttpPut]
        [ProducesResponseType(typeof(GroupingSetting), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveGroupingSetting([FromBody] SaveGroupingSettingCommand command)
        {
            // The saved grouping setting entity returned by the handler is mapped to its DTO.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(new GroupingSetting(result));
        }

        [Route("validation/draft/{draftId}/comparingSettings")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<ComparingSetting>), 200)]
        [ProducesResponseType(typeof(ComparingSetting), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetComparingSetting(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision,
            [FromQuery] string typeKey,
            [FromQuery] string? propertyKey)
        {
            // Uses the same typeKey rule and list-or-single branching as the mapping and grouping
            // reads.
            if (string.IsNullOrWhiteSpace(typeKey)) return BadRequest("typeKey is required.");

            if (string.IsNullOrWhiteSpace(propertyKey))
            {
                var snapshots = await _snapshotQueries.SearchComparingSettingSnapshot(draftId, revision, typeKey);
                if (snapshots == null || snapshots.Any() == false) return NotFound();

                return Ok(snapshots.Select(x => new ComparingSetting(x)));
            }
            else
            {
                var model = await _snapshotQueries.FindComparingSettingSnapshot(draftId, revision, typeKey, propertyKey);
                if (model == null) return NotFound();
                return Ok(new ComparingSetting(model));
            }
        }

        [Route("validation/draft/comparingSettings")]
        [HttpPut]
        [ProducesResponseType(typeof(ComparingSetting), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveComparingSetting([FromBody] SaveComparingSettingCommand command)
        {
            // The saved comparing setting entity returned by the handler is mapped to its DTO.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(new ComparingSetting(result));
        }

        [Route("validation/draft/comparingSettings/disable")]
        [HttpPut]
        [ProducesResponseType(typeof(IEnumerable<ComparingSetting>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> DisableMultipleComparingSettings([FromBody] DisableMultipleComparingSettingCommand command)
        {
            // Disables several comparing settings in one command and returns the affected settings
            // as DTOs.
            var results = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(results.Select(x => new ComparingSetting(x)));
        }

        [Route("validation/draft/comparingSettings/enable")]
        [HttpPut]
        [ProducesResponseType(typeof(IEnumerable<ComparingSetting>), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> EnableMultipleComparingSettings([FromBody] EnableMultipleComparingSettingCommand command)
        {
            // Counterpart of the comparing-setting disable endpoint, with the same request and
            // response shape.
            var results = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(results.Select(x => new ComparingSetting(x)));
        }

        //CRUD Compare Category Filter またはCompareCategoryフラグ
        [Route("validation/draft/{draftId}/categoryComparisonFilters")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<CategoryComparisonFilter>), 200)]
        [ProducesResponseType(typeof(CategoryComparisonFilter), 200)]
        [ProducesResponseType(404)]
        public async Task<ActionResult> GetCategoryComparisonFilter(
            [FromRoute] Guid draftId,
            [FromQuery] int? revision)
        {
            // Category filters are selected only by draft and optional revision, with no type key;
            // an empty result gives 404.
            var results = await _snapshotQueries.SearchCategoryComparisonFilterSnapshot(draftId, revision);
            if (results == null || results.Any() == false) return NotFound();

            return Ok(results.Select(x => new CategoryComparisonFilter(x)));
        }

        [Route("validation/draft/categoryComparisonFilters")]
        [HttpPut]
        [ProducesResponseType(typeof(CategoryComparisonFilter), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> SaveCategoryComparisonFilter([FromBody] SaveCategoryComparisonFilterCommand command)
        {
            // The saved filter entity returned by the handler is mapped to its DTO.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(new CategoryComparisonFilter(result));
        }


        [Route("events/{draftId}/currentEvent")]
        [HttpGet]
        [ProducesResponseType(typeof(Event), 200)]
        [ProducesResponseType(404)]
        public ActionResult GetCurrentEventSequence([FromRoute]Guid draftId)
        {
            // Returns the event at the draft's current sequence position; 404 if either the draft
            // or that event is missing.
            var draft = _context.Drafts.Find(draftId);
            if (draft is null) return NotFound();

            var curSeq = draft.CurrentSequence;
            // Sequence numbers belong to a draft, so both DraftId and Sequence must match.
            var @event = _context.Events.FirstOrDefault(x => x.DraftId == draftId && x.Sequence == curSeq);

            if (@event is null) return NotFound();

            // The stored entity is returned directly, whereas the undoable and redoable lists map
            // each event to the Event DTO.
            return Ok(@event);
        }

        [Route("events/{draftId}/undoable")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Event>), 200)]
        [ProducesResponseType(404)]
        public ActionResult GetUndoableEvents([FromRoute]Guid draftId)
        {
            var draft = _context.Drafts.Find(draftId);
            if (draft is null) return NotFound();

            var curSeq = draft.CurrentSequence;
            // Undoable events have 1 < Sequence <= CurrentSequence and are sorted newest first, so
            // the first element is the next one to undo. For example, a current sequence of 4 with
            // events 1 to 6 gives 4, 3, 2. Sequence 1 is never listed, and a current sequence of 0
            // or 1 gives an empty list.
            var events = _context.Events.Where(x => x.DraftId == draftId && (curSeq >= x.Sequence && 1 < x.Sequence)).OrderByDescending(x => x.Sequence);
            return Ok(events.Select(x => new Event(x)));
        }

        [Route("events/{draftId}/redoable")]
        [HttpGet]
        [ProducesResponseType(typeof(IEnumerable<Event>), 200)]
        [ProducesResponseType(404)]
        public ActionResult GetRedoableEvents([FromRoute]Guid draftId)
        {
            var draft = _context.Drafts.Find(draftId);
            if (draft is null) return NotFound();

            var curSeq = draft.CurrentSequence;
            // Redoable events have Sequence > CurrentSequence and are sorted oldest first. For
            // example, a current sequence of 2 with events 1 to 5 gives 3, 4, 5. When
            // CurrentSequence is 0, the list is empty whatever events are stored.
            var events = _context.Events.Where(x => x.DraftId == draftId && (curSeq != 0 && curSeq < x.Sequence)).OrderBy(x => x.Sequence);
            return Ok(events.Select(x => new Event(x)));
        }



        [Route("validation/draft/undo")]
        [HttpPut]
        [ProducesResponseType(typeof(UndoRedoResult), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> UndoEvent([FromBody] UndoCommand command)
        {
            // The handler's UndoRedoResult is returned as is, with status 200.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(result);
        }

        [Route("validation/draft/redo")]
        [HttpPut]
        [ProducesResponseType(typeof(UndoRedoResult), 200)]
        [ProducesResponseType(400)]
        public async Task<ActionResult> RedoEvent([FromBody] RedoCommand command)
        {
            // Redo counterpart of the undo endpoint; its result is returned unchanged.
            var result = await _mediator.Send(command, _lifetime.ApplicationStopping);
            return Ok(result);
        }
    }
}
