/*
 * Converts between PreviewData and the ConfiguratorFile aggregate: Import builds a file
 * synchronously, and Export turns one back asynchronously.
 */
using LorreVex.Report.API.Application.PreviewData;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;

namespace LorreVex.Report.API.Application;

public interface IPreviewDataHandler
{
    ConfiguratorFile Import(PreviewData.PreviewData data, bool regardUsingEnfAsCantCompare);

    Task<PreviewData.PreviewData> Export(ConfiguratorFile configuratorFile);
}
