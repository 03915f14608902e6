/*
 * Records one key and value pair of execution information under a configurator file. Both strings
 * are stored as given and cannot change afterward; nothing here makes keys unique within a file.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;
public class ExecutionProperty
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public string Key { get; private set; } = default!;
    public string Value { get; private set; } = default!;

    protected ExecutionProperty()
    {
        this.Id = Guid.NewGuid();
    }
    public ExecutionProperty(ConfiguratorFile configuratorFile, string key, string value)
        : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.Key = key;
        this.Value = value;
    }
}
