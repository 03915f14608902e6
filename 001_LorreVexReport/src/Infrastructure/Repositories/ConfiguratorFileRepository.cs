/*
 * Adds ConfiguratorFile entities to ReportContext and finds them by id. Unlike the other
 * repositories here, it has no bulk insert or filtered query. Nothing reaches the database until
 * the context, exposed as UnitOfWork, saves.
 */
using System;
using System.Threading.Tasks;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Infrastructure.Repositories
{
    public class ConfiguratorFileRepository : IConfiguratorFileRepository
    {
        private readonly ReportContext _context;
        public IUnitOfWork UnitOfWork => _context;

        public ConfiguratorFileRepository(ReportContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
        }

        public ConfiguratorFile Add(ConfiguratorFile configuratorFile)
        {
            return _context.ConfiguratorFiles.Add(configuratorFile).Entity;
        }

        public ValueTask<ConfiguratorFile?> GetAsync(Guid id)
        {
            return _context.ConfiguratorFiles.FindAsync(id);
        }
    }
}
