/*
 * Keeps ValidationSetting entities in ReportContext, adding them singly or in bulk and reading
 * them by id or by configurator file before saving through UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain;
using LorreVex.Report.Domain.Information.ValidationSettingAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories;

public class ValidationSettingRepository : IValidationSettingRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ValidationSettingRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// Entities already tracked by the context are returned from memory, so unsaved changes to them
    /// show up in the result.
    /// </summary>
    public ValueTask<ValidationSetting> GetAsync(Guid id)
    {
        return _context.ValidationSettings.FindAsync(id);
    }

    public ValidationSetting Add(ValidationSetting validationSetting)
    {
        return _context.ValidationSettings.Add(validationSetting).Entity;
    }

    public void BulkInsert(IEnumerable<ValidationSetting> validationSettings)
    {
        _context.BulkInsert(validationSettings);
    }

    /// <summary>
    /// The IQueryable is returned as IEnumerable, so the filter runs in the database on
    /// enumeration, while any later filtering by a caller runs in memory.
    /// </summary>
    public IEnumerable<ValidationSetting> GetAllInConfiguratorFile(Guid configuratorFileId)
    {
        return _context.ValidationSettings.Where(x => x.ConfiguratorFileId == configuratorFileId);
    }
}
