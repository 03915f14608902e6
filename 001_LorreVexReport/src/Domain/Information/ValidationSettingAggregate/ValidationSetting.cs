/*
 * Holds one validation setting, made of a key, a name and a value, under a configurator file. Key,
 * name and value cannot change after construction.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Information.ValidationSettingAggregate;
public class ValidationSetting
    : Entity, IAggregateRoot
{
    public Guid ConfiguratorFileId { get; private set; }
    public string Key { get; private set; } = default!;
    public string Name { get; private set; } = default!;
    public string Value { get; private set; } = default!;

    /// <summary>
    /// Order is the only publicly settable member, so callers can reorder settings after
    /// construction without replacing them.
    /// </summary>
    public int Order { get; set; } = default!;

    protected ValidationSetting()
    {
        this.Id = Guid.NewGuid();
    }

    public ValidationSetting(ConfiguratorFile configuratorFile, string key, string name, string value, int order) : this()
    {
        this.ConfiguratorFileId = configuratorFile.Id;
        this.Key = key;
        this.Name = name;
        this.Value = value;
        this.Order = order;
    }
}
