/*
 * Declares storage for PreviewMaster records: lookup by Guid, add, and update of an existing
 * record, with no bulk insert.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.PreviewMasterAggregate;

public interface IPreviewMasterRepository : IRepository<PreviewMaster>
{
    ValueTask<PreviewMaster> GetAsync(Guid id);
    PreviewMaster Add(PreviewMaster previewMaster);
    void Update(PreviewMaster previewMaster);
}
