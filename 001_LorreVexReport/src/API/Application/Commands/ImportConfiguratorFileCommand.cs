/*
 * Creates a new PreviewMaster from an uploaded JSON stream through a MediatR request. The stream
 * is deserialized into PreviewData and converted to a ConfiguratorFile by the preview data
 * handler. The file is wrapped in a new master that takes its name and comment from the request
 * and the CAD ids of both models. The unit of work then saves, and the query model is built for
 * the master's InitialDataId.
 */
using LorreVex.Report.API.Application.PreviewData;
using LorreVex.Report.API.Queries;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Report.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using Utf8Json;
using Utf8Json.Resolvers;

namespace LorreVex.Report.API.Application.Commands;

/// <summary>
/// ConfiguratorFileを直接取り込む処理
/// </summary>
public class ImportConfiguratorFileCommand : IRequest<PreviewMaster>
{
    public string Name { get; set; }
    public string Comment { get; set; }
    /// <summary>
    /// The handler reads this stream but never disposes it, so the caller keeps ownership.
    /// </summary>
    public Stream ConfiguratorFileData { get; set; }
    public bool RegardUsingEnfAsCantCompare { get; set; }
}

public class ImportConfiguratorFileCommandHandler : IRequestHandler<ImportConfiguratorFileCommand, PreviewMaster>
{
    private readonly ReportContext _context;
    private readonly IPreviewDataHandler _previewDataHandler;
    private readonly IPreviewMasterRepository _previewMasterRepository;
    private readonly IConfiguratorFileQueries _configuratorFileQueries;
    private readonly ILogger<ImportConfiguratorFileCommandHandler> _logger;

    public ImportConfiguratorFileCommandHandler(
        ReportContext context,
        IPreviewDataHandler previewDataHandler,
        IPreviewMasterRepository previewMasterRepository,
        IConfiguratorFileQueries configuratorFileQueries,
        ILogger<ImportConfiguratorFileCommandHandler> logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _previewDataHandler = previewDataHandler ?? throw new ArgumentNullException(nameof(previewDataHandler));
        _previewMasterRepository = previewMasterRepository ?? throw new ArgumentNullException(nameof(previewMasterRepository));
        _configuratorFileQueries = configuratorFileQueries ?? throw new ArgumentNullException(nameof(configuratorFileQueries));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<PreviewMaster> Handle(ImportConfiguratorFileCommand request, CancellationToken cancellationToken)
    {
        // The CamelCase resolver maps camelCase JSON names, such as firstModel, onto the
        // PascalCase properties of PreviewData.
        var previewData = await JsonSerializer.DeserializeAsync<PreviewData.PreviewData>(
            request.ConfiguratorFileData,
            StandardResolver.CamelCase);

        var configuratorFile = _previewDataHandler.Import(previewData, request.RegardUsingEnfAsCantCompare);

        if (configuratorFile is null)
        {
            throw new Exception("Faild to import preview data");
        }

        // FirstModel.Model and SecondModel.Model must be present in the JSON, because their CadId
        // values are read without a null check.
        var master = _previewMasterRepository.Add(new PreviewMaster(
            request.Name,
            request.Comment,
            previewData.FirstModel.Model.CadId,
            previewData.SecondModel.Model.CadId,
            configuratorFile));

        await _previewMasterRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

        // Keyed by master.InitialDataId, which is read after the save; the add-preview handler
        // passes the ConfiguratorFile's Id instead.
        await _configuratorFileQueries.CreateQueryModel(
            master.InitialDataId,
            _context.Database.GetDbConnection());

        return master;
    }
}
