/*
 * Serializable mapping setting copied from the domain snapshot, including its weight, mandatory
 * flag and nested logic setting.
 */
using Snapshot = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting.Snapshot;

namespace LorreVex.Setting.API.DTO;

public class MappingSetting
{
	public bool IsEnabled { get; set; }
	public string TypeKey { get; set; }
	public string PropertyKey { get; set; }
	public decimal Weight { get; set; }
	public bool Mandatory { get; set; }
    public LogicSetting LogicSetting { get; set; }

    public MappingSetting() { }

	public MappingSetting(Snapshot snapshot)
    {
    	IsEnabled = snapshot.IsEnabled;
    	TypeKey = snapshot.TypeKey;
    	PropertyKey = snapshot.PropertyKey;
    	Weight = snapshot.Weight;
    	Mandatory = snapshot.Mandatory;
    	// The nested logic is converted by LogicSetting, which maps enum values to names and
    	// treats null parameters as empty.
    	LogicSetting = new LogicSetting(snapshot.Logic);
    }

    public MappingSetting(Domain.MappingSettingAggregate.MappingSetting domainModel)
        : this(domainModel.MakeSnapshot())
    { }
}
