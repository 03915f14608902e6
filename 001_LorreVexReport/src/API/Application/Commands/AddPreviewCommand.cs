/*
 * Attaches a new preview to an existing PreviewMaster through a MediatR request. The handler loads
 * the master, then gets a ConfiguratorFile either by id or by importing the preview data in the
 * request. It records the preview on the master with the setting configuration id, the four
 * draft/revision pairs and the file. It then saves through the repository's unit of work and
 * builds the query model for the file over the context's own database connection. The master and
 * the file are returned together.
 */
using LorreVex.Report.API.Application.PreviewData;
using LorreVex.Report.API.Queries;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;
using LorreVex.Report.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace LorreVex.Report.API.Application.Commands;

/// <summary>
/// プレビューの追加処理
/// </summary>
public class AddPreviewCommand : IRequest<(PreviewMaster, ConfiguratorFile)>
{
    public Guid PreviewMasterId { get; set; }
    public PreviewData.PreviewData PreviewData { get; set; }
    public Guid SettingConfigurationId { get; set; }
    /// <summary>
    /// Must be non-null, and so must its Validation, ExtractionForFirstModel,
    /// ExtractionForSecondModel and CustomizeUtility members; each is dereferenced without a check.
    /// </summary>
    public DraftRevisionSet DraftRevisionSetData { get; set; }
    /// <summary>
    /// When set, the file is loaded by this id and PreviewData is not read at all.
    /// </summary>
    public Guid? ConfiguratorFileId { get; set; }
    /// <summary>
    /// Reaches IPreviewDataHandler.Import only when ConfiguratorFileId is null; otherwise it has no
    /// effect.
    /// </summary>
    public bool RegardUsingEnfAsCantCompare { get; set; }
}

public class AddPreviewCommandHandler : IRequestHandler<AddPreviewCommand, (PreviewMaster, ConfiguratorFile)>
{
    private readonly ReportContext _context;
    private readonly IPreviewDataHandler _previewDataHandler;
    private readonly IPreviewMasterRepository _previewMasterRepository;
    private readonly IConfiguratorFileRepository _configuratorFileRepository;
    private readonly IConfiguratorFileQueries _configuratorFileQueries;
    private readonly ILogger<AddPreviewCommandHandler> _logger;

    public AddPreviewCommandHandler(
        ReportContext context,
        IPreviewDataHandler previewDataHandler,
        IPreviewMasterRepository previewMasterRepository,
        IConfiguratorFileRepository configuratorFileRepository,
        IConfiguratorFileQueries configuratorFileQueries,
        ILogger<AddPreviewCommandHandler> logger)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _previewDataHandler = previewDataHandler ?? throw new ArgumentNullException(nameof(previewDataHandler));
        _previewMasterRepository = previewMasterRepository ?? throw new ArgumentNullException(nameof(previewMasterRepository));
        _configuratorFileRepository = configuratorFileRepository ?? throw new ArgumentNullException(nameof(configuratorFileRepository));
        _configuratorFileQueries = configuratorFileQueries ?? throw new ArgumentNullException(nameof(configuratorFileQueries));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public async Task<(PreviewMaster, ConfiguratorFile)> Handle(AddPreviewCommand request, CancellationToken cancellationToken)
    {
        var master = await _previewMasterRepository.GetAsync(request.PreviewMasterId);

        ConfiguratorFile configuratorFile;
        if (request.ConfiguratorFileId is not null)
        { // configuratorFileImport済み
            configuratorFile = await _configuratorFileRepository.GetAsync((Guid)request.ConfiguratorFileId);
        }
        else
        {
            configuratorFile = _previewDataHandler.Import(request.PreviewData, request.RegardUsingEnfAsCantCompare);
        }

        // Covers both branches: a lookup that returns null and an import that returns null both
        // end the request before the master is changed.
        if (configuratorFile is null)
        {
            throw new Exception("Faild to import preview data");
        }

        var revisionSet = request.DraftRevisionSetData;

        // Each revision source contributes its DraftId and Revision in a fixed order: validation,
        // first-model extraction, second-model extraction, then customize utility.
        master.AddPreview(
            request.SettingConfigurationId,
            revisionSet.Validation.DraftId,
            revisionSet.Validation.Revision,
            revisionSet.ExtractionForFirstModel.DraftId,
            revisionSet.ExtractionForFirstModel.Revision,
            revisionSet.ExtractionForSecondModel.DraftId,
            revisionSet.ExtractionForSecondModel.Revision,
            revisionSet.CustomizeUtility.DraftId,
            revisionSet.CustomizeUtility.Revision,
            configuratorFile);

        // Saving must come before CreateQueryModel; if the save throws, no query model is built.
        await _previewMasterRepository.UnitOfWork.SaveEntitiesAsync(cancellationToken);

        // Passes the context's own connection, so this step runs against the same database the
        // save just wrote to.
        await _configuratorFileQueries.CreateQueryModel(
            configuratorFile.Id,
            _context.Database.GetDbConnection());

        return (master, configuratorFile);
    }
}
