/*
 * Exposes an HTTP API for importing and exporting configurator files and zipped project files,
 * rebuilding previews, and reading comparison, mapping and summary data. Write operations go
 * through MediatR commands and reads go through IConfiguratorFileQueries. Calls to the setting
 * service use the URL read from the -e command-line option. Work that needs files on disk runs
 * inside WorkFolderHandler.RunOnTempFolder, whose result carries Success, Value and FailedMessage,
 * and each action maps that result to 200 or 400. Most read actions answer 404 when their query
 * yields null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.API.Application;
using LorreVex.Report.API.Application.Commands;
using LorreVex.Report.API.DTO;
using LorreVex.Report.API.Queries;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Share.Utils;
using McMaster.Extensions.CommandLineUtils;
using MediatR;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Utf8Json;
using Utf8Json.Resolvers;

namespace LorreVex.Report.API.Controllers
{
  /// <summary>
  /// Every action route below is relative to this prefix, e.g. GET
  /// api/v1/report/elements/{componentId}.
  /// </summary>
  [Route("api/v1/report")]
  public class ReportController : Controller
  {
    /// <summary>
    /// Its ApplicationStopping token is passed to AddPreviewCommand and to the preview update, so
    /// that work can observe host shutdown.
    /// </summary>
    private readonly IHostApplicationLifetime _lifetime;
    private readonly IMediator _mediator;
    private readonly ILogger<ReportController> _logger;
    private readonly IServiceProvider _serviceProvider;

    /// <summary>
    /// Read side for summaries, results and properties, and also handed to MappingScoreHandler.
    /// </summary>
    private readonly IConfiguratorFileQueries _queries;
    /// <summary>
    /// Kept so that GetArgumentValue can read the -a and -e options on each request, not only at
    /// construction.
    /// </summary>
    private readonly CommandLineApplication _commandLineApp;
    /// <summary>
    /// These four helpers are created per controller instance from the injected service provider
    /// rather than resolved from the container.
    /// </summary>
    private readonly ConfiguratorFileExporter _configuratorFileExporter;
    private readonly SettingServiceQueries _settingServiceQueries;
    private readonly WorkFolderHandler _workFolderHandler;
    private readonly MappingScoreHandler _mappingScoreHandler;

    public ReportController(
      IHostApplicationLifetime lifetime,
      IMediator mediator,
      ILogger<ReportController> logger,
      IServiceProvider serviceProvider,
      IConfiguratorFileQueries queries,
      CommandLineApplication commandLineApp
    )
    {
      // The value of the option with long name cvWorkFolder is handed to WorkFolderHandler, which
      // supplies the work folders used by the file-based actions.
      string cvWorkFolder = commandLineApp.Options.FirstOrDefault(x => x.LongName == "cvWorkFolder").Value();

      _lifetime = lifetime ?? throw new ArgumentNullException(nameof(lifetime));
      _mediator = mediator ?? throw new ArgumentNullException(nameof(mediator));
      _logger = logger ?? throw new ArgumentNullException(nameof(logger));
      _serviceProvider = serviceProvider ?? throw new ArgumentNullException(nameof(serviceProvider));

      _queries = queries ?? throw new ArgumentNullException(nameof(queries));
      _commandLineApp = commandLineApp ?? throw new ArgumentNullException(nameof(commandLineApp));
      // The helpers are built after the null checks, so each one receives the checked provider and
      // queries.
      _configuratorFileExporter = new ConfiguratorFileExporter(_serviceProvider);
      _settingServiceQueries = new SettingServiceQueries(_serviceProvider);
      _workFolderHandler = new WorkFolderHandler(_serviceProvider, cvWorkFolder);
      _mappingScoreHandler = new MappingScoreHandler(_lifetime, _serviceProvider, _queries, _settingServiceQueries);
    }

    /// <summary>
    /// Form and request size limits are lifted so that large uploads reach the action. The upload
    /// stream goes straight into ImportConfiguratorFileCommand and is disposed only after the
    /// command finishes. The response body is the InitialDataId of the created preview master, and
    /// any exception is logged and answered with an empty 400.
    /// </summary>
    [Route("configuratorFiles/import")]
    [HttpPost]
    [ProducesResponseType(typeof(Guid), 200)]
    [ProducesResponseType(400)]
    [RequestFormLimits(ValueLengthLimit = int.MaxValue, MultipartBodyLengthLimit = long.MaxValue)]
    [DisableRequestSizeLimit]
    public async Task<ActionResult> ImportConfiguratorFile(IFormFile file, [FromQuery] string name, [FromQuery] string comment)
    {
      try
      {
        using (var stream = file.OpenReadStream())
        {
          var previewMaster = await _mediator.Send(new ImportConfiguratorFileCommand { Name = name, Comment = comment, ConfiguratorFileData = stream });
          return Ok(previewMaster.InitialDataId);
        }
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to import configurator file: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest();
      }
    }

    /// <summary>
    /// A null byte array from the exporter becomes 404. Otherwise the bytes are sent as a
    /// configurator.json download, and any exception becomes an empty 400.
    /// </summary>
    [Route("configuratorFiles/export")]
    [HttpGet]
    [ProducesResponseType(typeof(FileStreamResult), 200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public async Task<ActionResult> ExportConfiguratorFile([FromQuery] Guid configuratorFileId)
    {
      try
      {
        var bytes = await _configuratorFileExporter.ExportConfiguratorFileToByte(configuratorFileId);
        if (bytes == null)
        {
          return NotFound();
        }

        return this.File(bytes, "application/json", "configurator.json");
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to export configurator file: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest();
      }
    }

    /// <summary>
    /// Imports a zip that holds configurator.json and optionally index.json. The upload is copied
    /// to a temp file, its customize settings are uploaded to the setting service, and the
    /// configurator file is imported as a new preview master. A preview is then added for the draft
    /// revisions of the new configuration. On success the body is a ProjectFile with the new ids,
    /// the configuration and the metadata; failures return 400 with a message.
    /// </summary>
    [Route("projectFile/import")]
    [HttpPost]
    [ProducesResponseType(typeof(IEnumerable<ProjectFile>), 200)]
    [ProducesResponseType(typeof(string), 400)]
    [RequestFormLimits(ValueLengthLimit = int.MaxValue, MultipartBodyLengthLimit = long.MaxValue)]
    [DisableRequestSizeLimit]
    public async Task<ActionResult> ImportProjectFile(IFormFile file, [FromQuery] string name, [FromQuery] string comment)
    {
      // The temp file lives outside the work folder, so the finally block deletes it on every
      // path, including failures.
      string filePath = Path.GetTempFileName();
      try
      {
        // Read inside the try, so a missing -e option is answered with a 400 carrying the
        // exception message.
        string settingServiceUrl = GetArgumentValue("e");
        var result = await _workFolderHandler.RunOnTempFolder(async workFolder =>
        {
          // The using block closes the temp copy so its full contents are flushed before the file
          // is uploaded and opened as a zip.
          using (var stream = file.OpenReadStream())
          using (var tempStream = new FileStream(filePath, FileMode.Create))
          {
            await stream.CopyToAsync(tempStream);
          }

          // 엔진 설정 항목들을 업로드한다.
          var configuration = await _settingServiceQueries.UploadCustomizeTable(settingServiceUrl, filePath, name, comment);
          ProjectFileMetadata? metadata;
          using (var archive = ZipFile.OpenRead(filePath))
          {
            // index.json is matched without regard to case. An archive without it is treated as
            // version 1.0.0 with PreviewUpdated true.
            var indexEntry = archive.Entries.FirstOrDefault(x => x.FullName.Equals("index.json", StringComparison.OrdinalIgnoreCase));
            if (indexEntry != null)
            {
              using (var indexJsonData = indexEntry.Open())
              {
                // Uses the camelCase resolver, so the keys are "version" and "previewUpdated",
                // matching what ExportProjectFile writes.
                metadata = await JsonSerializer.DeserializeAsync<ProjectFileMetadata>(indexJsonData, StandardResolver.CamelCase);
              }
            }
            else
            {
              metadata = new ProjectFileMetadata { Version = "1.0.0", PreviewUpdated = true };
            }

            // The version, whether read or defaulted, must pass IsValidFileVersion. Otherwise the
            // import ends with a 400, either through the result's FailedMessage or through the
            // catch below.
            if (!ProjectFileMetadata.IsValidFileVersion(metadata.Version))
            {
              throw new Exception($"Incompatible version {metadata.Version}");
            }

            // 설정파일을 적용하고 프리뷰를 생성한다.
            var configuratorEntry = archive.Entries.FirstOrDefault(x => x.FullName.Equals("configurator.json"));
            using (var stream = configuratorEntry.Open())
            {
              // RegardUsingEnfAsCantCompare is set here and in UpdateConfiguratorFile, but not in
              // ImportConfiguratorFile.
              var previewMaster = await _mediator.Send(new ImportConfiguratorFileCommand { Name = name, Comment = comment, ConfiguratorFileData = stream, RegardUsingEnfAsCantCompare = true });
              // Revisions are fetched for the draft that UploadCustomizeTable just returned, using
              // its id and revision.
              var revisions = await _settingServiceQueries.GetRevision(settingServiceUrl, configuration.Id, configuration.ValidationSettingDraft.Id, configuration.ValidationSettingDraft.Revision);
              // The preview is added against the configurator file just imported (InitialDataId).
              // The response then carries the configuratorFile id returned by this command, not
              // InitialDataId.
              var (master, configuratorFile) = await _mediator.Send(new AddPreviewCommand()
              {
                PreviewMasterId = previewMaster.Id,
                SettingConfigurationId = configuration.Id,
                DraftRevisionSetData = revisions,
                ConfiguratorFileId = previewMaster.InitialDataId,
              }, _lifetime.ApplicationStopping);
              return new ProjectFile
              {
                PreviewMasterId = previewMaster.Id,
                ConfiguratorFileId = configuratorFile.Id,
                Configuration = configuration,
                Metadata = metadata,
              };
            }
          }
        });

        // A failure reported by RunOnTempFolder becomes a 400 with its FailedMessage. Exceptions
        // that escape it are logged below and returned as a 400 with their message.
        if (result.Success)
        {
          return Ok(result.Value);
        }
        else
        {
          return BadRequest(result.FailedMessage);
        }
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to import project file: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
      finally
      {
        if (System.IO.File.Exists(filePath))
        {
          System.IO.File.Delete(filePath);
        }
      }
    }

    /// <summary>
    /// Builds projectFile.zip, the counterpart of ImportProjectFile. It holds the configurator
    /// file, the customize table and utility, cadvalidator.prm when present, and an index.json that
    /// records the schema version and the caller's previewUpdated flag.
    /// </summary>
    [Route("projectFile/export")]
    [HttpGet]
    [ProducesResponseType(typeof(FileStreamResult), 200)]
    [ProducesResponseType(404)]
    [ProducesResponseType(400)]
    public async Task<ActionResult> ExportProjectFile(
      [FromQuery] Guid configuratorFileId,
      [FromQuery] Guid configurationId,
      [FromQuery] Guid validationSettingDraftId,
      [FromQuery] bool previewUpdated,
      [FromQuery] int? validationSettingDraftRevision
    )
    {
      // Read before the try, so a missing -e option throws out of the action instead of being
      // turned into a 400 here.
      string settingServiceUrl = GetArgumentValue("e");
      try
      {
        var result = await _workFolderHandler.RunOnTempFolder(async workFolder =>
        {
          var configuratorFilePath = Path.Combine(workFolder, "configurator.json");
          var customizeTablePath = Path.Combine(workFolder, "customize_table.csv");
          var customizeUtilityPath = Path.Combine(workFolder, "customize_utility.rb");
          var parameterFilePath = Path.Combine(workFolder, "cadvalidator.prm");
          // A null validationSettingDraftRevision is passed unchanged to GetRevision.
          var revisions = await _settingServiceQueries.GetRevision(settingServiceUrl, configurationId, validationSettingDraftId, validationSettingDraftRevision);
          await _settingServiceQueries.DownloadCustomizeTable(settingServiceUrl, configurationId, revisions, workFolder);
          await _configuratorFileExporter.ExportConfiguratorFile(configuratorFileId, configuratorFilePath);

          // The table and utility paths are always listed. cadvalidator.prm is added only if it
          // exists in the work folder after the downloads.
          var filePaths = new List<string>() { configuratorFilePath, customizeTablePath, customizeUtilityPath };
          if (System.IO.File.Exists(parameterFilePath))
          {
            filePaths.Add(parameterFilePath);
          }
          var indexData = new ProjectFileMetadata
          {
            Version = ProjectFileMetadata.GetSchemaVersion(),
            PreviewUpdated = previewUpdated
          };

          // Serialized with the camelCase resolver to match the deserialization in
          // ImportProjectFile, so an exported zip goes through the same version check when it is
          // imported again.
          byte[] bytes = JsonSerializer.Serialize(indexData, StandardResolver.CamelCase);
          string path = System.IO.Path.Combine(workFolder, "index.json");
          System.IO.File.WriteAllBytes(path, bytes);
          filePaths.Add(path);

          // index.json is added last. The zipped bytes become result.Value, and a null value is
          // answered with 404.
          return FileUtils.WriteFilesToZip(filePaths);
        });

        // A failed run gives an empty 400, whereas ImportProjectFile returns the failure message.
        if (result.Success)
        {
          if (result.Value == null)
          {
            return NotFound();
          }
          return this.File(result.Value, "application/zip", "projectFile.zip");
        }
        return BadRequest();
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to export project file: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest();
      }
    }

    /// <summary>
    /// The read endpoints from here on pass route and query values to IConfiguratorFileQueries and
    /// map a null result to 404. Exceptions from this one are not caught in the action.
    /// </summary>
    [Route("elementTypeSummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<TypeSummary>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElementTypeSummaries([FromRoute] Guid configuratorFileId)
    {
      var elementTypeSummaries = await _queries.GetElementTypeSummaries(configuratorFileId);
      if (elementTypeSummaries == null)
      {
        return NotFound();
      }
      return Ok(elementTypeSummaries);
    }

    [Route("categorySummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<CategorySummary>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetCategorySummaries([FromRoute] Guid configuratorFileId)
    {
      var categorySummaries = await _queries.GetCategorySummaries(configuratorFileId);
      if (categorySummaries == null)
      {
        return NotFound();
      }
      return Ok(categorySummaries);
    }

    [Route("componentSummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<ComponentSummary>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetComponentSummaries([FromRoute] Guid configuratorFileId)
    {
      var componentSummaries = await _queries.GetComponentSummaries(configuratorFileId);
      if (componentSummaries == null)
      {
        return NotFound();
      }
      return Ok(componentSummaries);
    }

    [Route("geomDiffComponentSummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<GeomDiffComponentSummary>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetGeomDiffComponentSummaries([FromRoute] Guid configuratorFileId)
    {
      var componentSummaries = await _queries.GetGeomDiffComponentSummaries(configuratorFileId);
      if (componentSummaries == null)
      {
        return NotFound();
      }
      return Ok(componentSummaries);
    }

    [Route("integratedResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<IntegratedResult>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetIntegratedResults([FromRoute] Guid configuratorFileId)
    {
      var integratedResults = await _queries.GetIntegratedResults(configuratorFileId);
      if (integratedResults == null)
      {
        return NotFound();
      }
      return Ok(integratedResults);
    }

    /// <summary>
    /// Both component ids are required. Guid.Empty, which is also what an absent query value binds
    /// to, yields a 400 before any query runs.
    /// </summary>
    [Route("componentMappingResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<MappingResult>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetComponentMappingResult([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstComponentId, [FromQuery] Guid secondComponentId)
    {
      if (firstComponentId == Guid.Empty || secondComponentId == Guid.Empty)
      {
        return BadRequest("Parameters firstComponentId and secondComponentId are required.");
      }

      var results = await _queries.GetComponentMappingResults(configuratorFileId, firstComponentId, secondComponentId);
      if (results == null)
      {
        return NotFound();
      }
      return Ok(results);
    }

    /// <summary>
    /// Keyed by component id alone, with no configurator file in the route.
    /// </summary>
    [Route("componentMappingProperties/{componentId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<Property>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetComponentMappingProperties([FromRoute] Guid componentId)
    {
      var properties = await _queries.GetComponentMappingProperties(componentId);
      if (properties == null)
      {
        return NotFound();
      }
      return Ok(properties);
    }

    /// <summary>
    /// Unlike the mapping endpoints, the ids are not checked for Guid.Empty here. Query exceptions
    /// are logged and returned as a 400 with the message.
    /// </summary>
    [Route("elementSummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<ElementSummary>), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElementSummaries([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstComponentId, [FromQuery] Guid secondComponentId, [FromQuery] string elementType)
    {
      try
      {
        var summaries = await _queries.GetElementSummaries(configuratorFileId, firstComponentId, secondComponentId, elementType);
        if (summaries == null)
        {
          return NotFound();
        }
        return Ok(summaries);
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to GetElementSummaries: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
    }

    /// <summary>
    /// geomDiffType is forwarded as given. The same try/catch turns query failures into a 400 that
    /// carries the exception message.
    /// </summary>
    [Route("geomDiffResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<GeomDiffResult>), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetGeomDiffResults([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstComponentId, [FromQuery] Guid secondComponentId, [FromQuery] string geomDiffType)
    {
      try
      {
        var diff = await _queries.GetGeomDiffResults(configuratorFileId, firstComponentId, secondComponentId, geomDiffType);
        if (diff == null)
        {
          return NotFound();
        }
        return Ok(diff);
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to GetGeomDiffResults: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
    }

    [Route("brepAttrResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<BrepAttrResult>), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetBrepAttrResults([FromRoute] Guid configuratorFileId)
    {
      try
      {
        var attrResults = await _queries.GetBrepAttrResults(configuratorFileId);
        if (attrResults == null)
        {
          return NotFound();
        }
        return Ok(attrResults);
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to GetBrepAttrResults: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
    }

    [Route("instanceSummaries/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<InstanceSummary>), 200)]
    [ProducesResponseType(400)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetInstanceSummaries([FromRoute] Guid configuratorFileId)
    {
      var summaries = await _queries.GetInstanceSummaries(configuratorFileId);
      if (summaries == null)
      {
        return NotFound();
      }
      return Ok(summaries);
    }

    /// <summary>
    /// Both element ids are required, and Guid.Empty for either one yields 400 before the query.
    /// </summary>
    [Route("elementMappingResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<MappingResult>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElementMappingResult([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstElementId, [FromQuery] Guid secondElementId)
    {
      if (firstElementId == Guid.Empty || secondElementId == Guid.Empty)
      {
        return BadRequest("Parameters firstElementId and secondElementId are required.");
      }

      var results = await _queries.GetElementMappingResults(configuratorFileId, firstElementId, secondElementId);
      if (results == null)
      {
        return NotFound();
      }
      return Ok(results);
    }

    /// <summary>
    /// Scores are computed in a temp work folder. When configurationId is given, the customize
    /// utility for it is downloaded there first; then MappingScoreHandler runs with the work
    /// folder, the -a module folder and the -e setting service URL. A failed run gives an empty
    /// 400.
    /// </summary>
    [Route("elementMappingScores/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<MappingScore>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElementMappingScore([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstElementId, [FromQuery] Guid secondElementId, [FromQuery] Guid? configurationId, [FromQuery] int? validationSettingDraftRevision)
    {
      if (firstElementId == Guid.Empty || secondElementId == Guid.Empty)
      {
        return BadRequest("Parameters firstElementId and secondElementId are required.");
      }

      // Both options must be set. A missing one throws from GetArgumentValue before any work
      // folder is requested.
      string asfalisModuleFolder = GetArgumentValue("a");
      string settingServiceUrl = GetArgumentValue("e");
      var result = await _workFolderHandler.RunOnTempFolder(async workFolder =>
      {
        if (configurationId.HasValue)
        {
          await _settingServiceQueries.DownloadCustomizeUtility(settingServiceUrl, configurationId.Value, workFolder);
        }
        return await _mappingScoreHandler.GetElementMappingScores(configuratorFileId, firstElementId, secondElementId, validationSettingDraftRevision, workFolder, asfalisModuleFolder, settingServiceUrl);
      });

      if (result.Success)
      {
        return Ok(result.Value);
      }
      else
      {
        return BadRequest();
      }
    }

    /// <summary>
    /// Same flow as GetElementMappingScore, applied to component ids instead of element ids.
    /// </summary>
    [Route("componentMappingScores/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<MappingScore>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetComponentMappingScore([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstComponentId, [FromQuery] Guid secondComponentId, [FromQuery] Guid? configurationId, [FromQuery] int? validationSettingDraftRevision)
    {
      if (firstComponentId == Guid.Empty || secondComponentId == Guid.Empty)
      {
        return BadRequest("Parameters firstComponentId and secondComponentId are required.");
      }

      string asfalisModuleFolder = GetArgumentValue("a");
      string settingServiceUrl = GetArgumentValue("e");
      var result = await _workFolderHandler.RunOnTempFolder(async workFolder =>
      {
        if (configurationId.HasValue)
        {
          await _settingServiceQueries.DownloadCustomizeUtility(settingServiceUrl, configurationId.Value, workFolder);
        }
        return await _mappingScoreHandler.GetComponentMappingScores(configuratorFileId, firstComponentId, secondComponentId, validationSettingDraftRevision, workFolder, asfalisModuleFolder, settingServiceUrl);
      });

      if (result.Success)
      {
        return Ok(result.Value);
      }
      else
      {
        return BadRequest();
      }
    }

    /// <summary>
    /// Element ids are not checked for Guid.Empty. Failures are logged and returned as a 400 with
    /// the message.
    /// </summary>
    [Route("compareResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<CompareResult>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetCompareResult([FromRoute] Guid configuratorFileId, [FromQuery] Guid firstElementId, [FromQuery] Guid secondElementId)
    {
      try
      {
        var compareResults = await _queries.GetCompareResults(configuratorFileId, firstElementId, secondElementId);
        if (compareResults == null)
        {
          return NotFound();
        }
        return Ok(compareResults);
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to GetCompareResults: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
    }

    [Route("instanceCompareResults/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<InstanceCompareResult>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetInstanceCompareResult([FromRoute] Guid configuratorFileId)
    {
      try
      {
        var compareResults = await _queries.GetInstanceCompareResults(configuratorFileId);
        if (compareResults == null)
        {
          return NotFound();
        }
        return Ok(compareResults);
      }
      catch (Exception ex)
      {
        _logger.LogError("Failed to GetInstanceCompareResults: {Message}\n{StackTrace}", ex.Message, ex.StackTrace);
        return BadRequest(ex.Message);
      }
    }

    [Route("elements/{componentId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<Element>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElements([FromRoute] Guid componentId)
    {
      var elements = await _queries.GetElements(componentId);
      if (elements == null)
      {
        return NotFound();
      }
      return Ok(elements);
    }

    [Route("properties/{elementId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<Property>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetProperties([FromRoute] Guid elementId)
    {
      var properties = await _queries.GetProperties(elementId);
      if (properties == null)
      {
        return NotFound();
      }
      return Ok(properties);
    }

    /// <summary>
    /// All three values are required. The query result goes to Ok without a null check, so this
    /// action does not produce the declared 404.
    /// </summary>
    [Route("groupingResults/properties/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<GroupingResultProperty>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetPropertiesInSameGroup([FromRoute] Guid configuratorFileId, [FromQuery] string elementType, [FromQuery] Guid firstId, [FromQuery] Guid secondId)
    {
      if (string.IsNullOrEmpty(elementType) || firstId == Guid.Empty || secondId == Guid.Empty)
      {
        return BadRequest("All parameters are required.");
      }

      var sharedProperties = await _queries.GetGroupingResultProperties(configuratorFileId, elementType, firstId, secondId);
      return Ok(sharedProperties);
    }

    [Route("elementTypeSettings/{configuratorFileId}")]
    [HttpGet]
    [ProducesResponseType(typeof(IEnumerable<ElementTypeSetting>), 200)]
    [ProducesResponseType(404)]
    public async Task<ActionResult> GetElementTypeSettings([FromRoute] Guid configuratorFileId)
    {
      // No null check is made here; whatever the query returns is passed to Ok.
      var summaries = await _queries.GetElementTypeSettings(configuratorFileId);
      return Ok(summaries);
    }

    /// <summary>
    /// Regenerates the preview of a preview master against a setting-service draft revision and
    /// returns the id of the configurator file to use. An existing file is reused unless force is
    /// true.
    /// </summary>
    [Route("configuratorFiles/update/{previewMasterId}")]
    [HttpPost]
    [ProducesResponseType(typeof(Guid), 200)]
    [ProducesResponseType(400)]
    public async Task<ActionResult> UpdateConfiguratorFile([FromRoute] Guid previewMasterId, [FromQuery] Guid settingServiceConfigurationId, [FromQuery] Guid validationSettingDraftId, [FromQuery] int? validationSettingDraftRevision, [FromQuery] bool? force)
    {
      string asfalisModuleFolder = GetArgumentValue("a");
      string settingServiceUrl = GetArgumentValue("e");
      var result = await _workFolderHandler.RunOnTempFolder(async workFolder =>
      {
        var customizeFolder = workFolder;
        var configuratorFilePath = Path.Combine(workFolder, "configuratorFile.json");
        var outputConfiguratorFilePath = Path.Combine(workFolder, "outputConfiguratorFile.json");

        var revisions = await _settingServiceQueries.GetRevision(settingServiceUrl, settingServiceConfigurationId, validationSettingDraftId, validationSettingDraftRevision);
        // Only force == true skips the reuse check; both null and false allow reuse.
        if (force != true)
        {
          // force 가 켜져있지 않으면 이미지를 다시 만들지 않고 그대로 재활용하도록
          var specifiedId = await _configuratorFileExporter.GetSpecifiedConfiguratorFileId(previewMasterId, revisions);
          // A non-null id is returned as the result at once, with no download and no validator
          // run.
          if (specifiedId != null)
          {
            return specifiedId;
          }
        }

        // The customize table goes into the work folder, which is also the customize folder passed
        // to UpdatePreview.
        await _settingServiceQueries.DownloadCustomizeTable(settingServiceUrl, settingServiceConfigurationId, revisions, customizeFolder);
        // The preview master's initial configurator file, not a previously generated one, is
        // written as the validator's input.
        await _configuratorFileExporter.ExportInitialConfiguratorFile(previewMasterId, configuratorFilePath);

        var executor = new CadValidatorExecutor(_serviceProvider);
        // The output path is opened right after this call, so UpdatePreview must have written
        // outputConfiguratorFile.json by the time it completes.
        await executor.UpdatePreview(asfalisModuleFolder, workFolder, customizeFolder, configuratorFilePath, outputConfiguratorFilePath, _lifetime.ApplicationStopping);
        using (var stream = System.IO.File.Open(outputConfiguratorFilePath, FileMode.Open, FileAccess.Read))
        {
          // The output is parsed as PreviewData with camelCase keys and stored through
          // AddPreviewCommand with the same revisions used for the reuse check.
          var previewData = await JsonSerializer.DeserializeAsync<Application.PreviewData.PreviewData>(stream, StandardResolver.CamelCase);
          var (master, file) = await _mediator.Send(new AddPreviewCommand()
          {
            PreviewMasterId = previewMasterId,
            PreviewData = previewData,
            SettingConfigurationId = settingServiceConfigurationId,
            DraftRevisionSetData = revisions,
            RegardUsingEnfAsCantCompare = true,
          },
          _lifetime.ApplicationStopping);
          // Cast to Guid? so that this branch and the reuse branch return the same type to
          // RunOnTempFolder.
          return (Guid?)file.Id;
        }
      });

      if (result.Success)
      {
        return Ok(result.Value);
      }
      else
      {
        return BadRequest();
      }
    }

    /// <summary>
    /// Looks up a command-line option by short name, e.g. "e" for -e. When that option has no value
    /// it throws "argument -e is not set.", which the callers' error handling turns into a 400 only
    /// where the call sits inside a try.
    /// </summary>
    private string GetArgumentValue(string shortName)
    {
      var option = _commandLineApp.Options.FirstOrDefault(x => x.ShortName == shortName);
      if (!option.HasValue())
      {
        throw new Exception($"argument -{shortName} is not set.");
      }

      return option.Value();
    }
  }
}
