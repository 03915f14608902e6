/*
 * Stores whether one element type, named by a string key, is enabled for a configurator file. Each
 * instance gets a new Guid Id and keeps only the file's Id; the key and flag cannot be changed
 * after construction.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.ElementTypeSettingAggregate;
public class ElementTypeSetting
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public string TypeKey { get; private set; } = default!;
    public bool IsEnabled { get; private set; } = default!;

    protected ElementTypeSetting()
    {
        this.Id = Guid.NewGuid();
    }

    public ElementTypeSetting(ConfiguratorFile configuratorFile, string typeKey, bool isEnabled) : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.TypeKey = typeKey;
        this.IsEnabled = isEnabled;
    }
}
