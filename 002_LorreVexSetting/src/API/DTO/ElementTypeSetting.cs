/*
 * Per-type comparison setting built from a domain snapshot, with two flags derived from the
 * snapshot's values.
 */
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using Snapshot = LorreVex.Setting.Domain.ElementTypeSettingAggregate.ElementTypeSetting.Snapshot;

namespace LorreVex.Setting.API.DTO;

public class ElementTypeSetting
{
	public string TypeKey { get; set; }
	public bool IsCompared { get; set; }
	public bool IsBrepAttributeType { get; set; }	

    public ElementTypeSetting() { }

	public ElementTypeSetting(Snapshot snapshot)
    {
    	TypeKey = snapshot.TypeKey;
    	// True only when the stored execution type equals the Id of ExecutionType.Compare; every
    	// other value gives false.
    	IsCompared = snapshot.ExecutionType == ExecutionType.Compare.Id;
    	// The flag is computed by parsing the key through the domain TypeKey type, not copied from
    	// the snapshot.
    	IsBrepAttributeType = new TypeKey(snapshot.TypeKey).IsBrepAttributeType;
    }

    public ElementTypeSetting(Domain.ElementTypeSettingAggregate.ElementTypeSetting domainModel)
        : this(domainModel.MakeSnapshot())
    { }
}
