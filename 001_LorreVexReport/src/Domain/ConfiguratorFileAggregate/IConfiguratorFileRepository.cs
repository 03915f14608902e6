/*
 * Declares storage for ConfiguratorFile records with only a Guid lookup and a single add; there is
 * no bulk or filtered access.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ConfiguratorFileAggregate;

public interface IConfiguratorFileRepository : IRepository<ConfiguratorFile>
{
    ValueTask<ConfiguratorFile> GetAsync(Guid id);
    ConfiguratorFile Add(ConfiguratorFile configuratorFile);
}
