/*
 * Creates, finds and updates PreviewMaster entities in ReportContext; every change is written only
 * when the caller saves through UnitOfWork.
 */
using System;
using System.Threading.Tasks;
using LorreVex.Report.Domain;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories;

public class PreviewMasterRepository : IPreviewMasterRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public PreviewMasterRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    public PreviewMaster Add(PreviewMaster previewMaster)
    {
        return _context.PreviewMasters.Add(previewMaster).Entity;
    }

    public ValueTask<PreviewMaster> GetAsync(Guid id)
    {
        return _context.PreviewMasters.FindAsync(id);
    }

    /// <summary>
    /// Setting the state to Modified attaches a detached instance and marks all of its properties
    /// changed, so the save writes every column; related entities keep their own state.
    /// </summary>
    public void Update(PreviewMaster previewMaster)
    {
        _context.Entry(previewMaster).State = EntityState.Modified;
    }
}
