/*
 * Serializable grouping setting copied from the domain aggregate's snapshot.
 */
using Snapshot = LorreVex.Setting.Domain.GroupingSettingAggregate.GroupingSetting.Snapshot;

namespace LorreVex.Setting.API.DTO;

public class GroupingSetting
{
	public bool IsEnabled { get; set; }
	public string TypeKey { get; set; }
    public string PropertyKey { get; set; }

    public GroupingSetting() { }

	public GroupingSetting(Snapshot snapshot)
    {
    	IsEnabled = snapshot.IsEnabled;
    	TypeKey = snapshot.TypeKey;
    	PropertyKey = snapshot.PropertyKey;
    }

    /// <summary>
    /// Converts through MakeSnapshot, so both constructors fill the same three fields.
    /// </summary>
    public GroupingSetting(Domain.GroupingSettingAggregate.GroupingSetting domainModel)
        : this(domainModel.MakeSnapshot())
    { }
}
