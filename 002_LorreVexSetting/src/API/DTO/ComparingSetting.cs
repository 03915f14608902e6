/*
 * Serializable view of a comparing setting that turns numeric enum values from the domain snapshot
 * into names and nests the logic setting as its own DTO.
 */
using LorreVex.Share.Domain;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using Snapshot = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting.Snapshot;

namespace LorreVex.Setting.API.DTO;

public class ComparingSetting
{
	public string TypeKey { get; set; }
	public string PropertyKey { get; set; }
	public string ExecutionType { get; set; }
    public LogicSetting LogicSetting { get; set; }

    public ComparingSetting() { }

	public ComparingSetting(Snapshot snapshot)
    {
    	TypeKey = snapshot.TypeKey;
    	PropertyKey = snapshot.PropertyKey;
    	// The stored numeric execution type is looked up as an ExecutionType enumeration and
    	// exposed by its Name.
    	ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType).Name;
    	// The nested logic snapshot is converted by LogicSetting, which also maps its category and
    	// target type to names.
    	LogicSetting = new LogicSetting(snapshot.Logic);
    }

    public ComparingSetting(Domain.ComparingSettingAggregate.ComparingSetting domainModel)
        : this(domainModel.MakeSnapshot())
    { }
}
