/*
 * Turns stored configurator files into preview data through IPreviewDataHandler.Export and
 * serializes that data as camelCase JSON with null members left out, either to a file or to a byte
 * array. It also asks the preview master which configurator file matches a given set of draft
 * revisions. A file is chosen either directly by its id or, for the initial export, through the
 * preview master's InitialDataId.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using System;
using System.IO;
using System.Threading.Tasks;
using Utf8Json;
using Utf8Json.Resolvers;

namespace LorreVex.Report.API.Application
{
    public class ConfiguratorFileExporter
    {
        private readonly ILogger _logger;
        private readonly IPreviewMasterRepository? _previewMasterRepository;
        private readonly IConfiguratorFileRepository? _configuratorFileRepository;
        private readonly IPreviewDataHandler _previewDataHandler;

        /// <summary>
        /// Each dependency is required, so construction throws if any of the four services is not
        /// registered.
        /// </summary>
        public ConfiguratorFileExporter(IServiceProvider _serviceProvider)
        {
            _logger = _serviceProvider.GetRequiredService<ILogger<ConfiguratorFileExporter>>();
            _previewMasterRepository = _serviceProvider.GetRequiredService<IPreviewMasterRepository>();
            _configuratorFileRepository = _serviceProvider.GetRequiredService<IConfiguratorFileRepository>();
            _previewDataHandler = _serviceProvider.GetRequiredService<IPreviewDataHandler>();
        }

        /// <summary>
        /// Passes the four draft id and revision pairs in a fixed order: validation, first
        /// extraction, second extraction, customize utility. Each property of the set must be
        /// non-null, or reading DraftId throws.
        /// </summary>
        public async Task<Guid?> GetSpecifiedConfiguratorFileId(Guid previewMasterId, DraftRevisionSet draftRevisionSet)
        {
            var previewMaster = await _previewMasterRepository.GetAsync(previewMasterId);
            return previewMaster.GetSpecifiedConfiguratorFileId(
                draftRevisionSet.Validation.DraftId,
                draftRevisionSet.Validation.Revision,
                draftRevisionSet.ExtractionForFirstModel.DraftId,
                draftRevisionSet.ExtractionForFirstModel.Revision,
                draftRevisionSet.ExtractionForSecondModel.DraftId,
                draftRevisionSet.ExtractionForSecondModel.Revision,
                draftRevisionSet.CustomizeUtility.DraftId,
                draftRevisionSet.CustomizeUtility.Revision);
        }

        public async Task ExportInitialConfiguratorFile(Guid previewMasterId, string configuratorFilePath)
        {
            var previewMaster = await _previewMasterRepository.GetAsync(previewMasterId);
            // The initial export looks up the file id through the preview master, whereas
            // ExportConfiguratorFile takes the id directly.
            var configuratorFile = await _configuratorFileRepository.GetAsync(previewMaster.InitialDataId);
            var previewData = await _previewDataHandler.Export(configuratorFile);

            // FileMode.Create truncates any existing file at the path before writing.
            using (var streamOutput = new FileStream(configuratorFilePath, FileMode.Create))
                await JsonSerializer.SerializeAsync(streamOutput, previewData, StandardResolver.ExcludeNullCamelCase);
        }

        public async Task ExportConfiguratorFile(Guid configuratorFileId, string configuratorFilePath)
        {
            var configuratorFile = await _configuratorFileRepository.GetAsync(configuratorFileId);
            var previewData = await _previewDataHandler.Export(configuratorFile);

            using (var streamOutput = new FileStream(configuratorFilePath, FileMode.Create))
                await JsonSerializer.SerializeAsync(streamOutput, previewData, StandardResolver.ExcludeNullCamelCase);
        }

        public async Task<byte[]> ExportConfiguratorFileToByte(Guid configuratorFileId)
        {
            var configuratorFile = await _configuratorFileRepository.GetAsync(configuratorFileId);
            var previewData = await _previewDataHandler.Export(configuratorFile);

            // Uses the same serializer settings as the file exports, but returns the UTF-8 JSON
            // bytes in memory.
            return JsonSerializer.Serialize(previewData, StandardResolver.ExcludeNullCamelCase);
        }
    }
}
