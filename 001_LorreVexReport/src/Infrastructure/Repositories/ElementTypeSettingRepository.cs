/*
 * Writes ElementTypeSetting entities into ReportContext and reads them back by id or by
 * configurator file; additions are written only when the caller saves through UnitOfWork.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.Domain;
using LorreVex.Report.Domain.ElementTypeSettingAggregate;
using LorreVex.Share.Domain;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.Infrastructure.Repositories;

public class ElementTypeSettingRepository : IElementTypeSettingRepository
{
    private readonly ReportContext _context;

    public IUnitOfWork UnitOfWork => _context;

    public ElementTypeSettingRepository(ReportContext context)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
    }

    /// <summary>
    /// FindAsync first checks entities the context already tracks, then queries the database, and
    /// yields null when the id is unknown.
    /// </summary>
    public ValueTask<ElementTypeSetting> GetAsync(Guid id)
    {
        return _context.ElementTypeSettings.FindAsync(id);
    }

    public ElementTypeSetting Add(ElementTypeSetting elementTypeSetting)
    {
        return _context.ElementTypeSettings.Add(elementTypeSetting).Entity;
    }

    public void BulkInsert(IEnumerable<ElementTypeSetting> elementTypeSettings)
    {
        _context.BulkInsert(elementTypeSettings);
    }

    /// <summary>
    /// The query is deferred and runs only when enumerated, so the context must still be alive
    /// then; an unknown file id gives an empty sequence.
    /// </summary>
    public IEnumerable<ElementTypeSetting> GetAllInConfiguratorFile(Guid configuratorFileId)
    {
        return _context.ElementTypeSettings.Where(x => x.ConfiguratorFileId == configuratorFileId);
    }
}
