/*
 * Serializable logic setting built from a snapshot, with enum values turned into names and
 * parameters flattened to name and value pairs.
 */
using LorreVex.Share.Domain;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.LogicAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.API.DTO;

public class LogicSetting
{
    public LogicSetting() { }

    public LogicSetting(LogicSettingSnapshot snapshot)
    {
    	// Category and TargetType are looked up by their numeric values and exposed as enumeration
    	// names.
    	Category = Enumeration.FromValue<LogicCategory>(snapshot.Category).Name;
    	TargetType = Enumeration.FromValue<ValueType>(snapshot.TargetType).Name;
    	LogicId = snapshot.LogicId;
    	RawSnippet = snapshot.RawSnippet;
    	// A null parameter list becomes an empty sequence. The projection is deferred, so each
    	// enumeration of Parameters runs it again over the snapshot's list.
    	Parameters = (snapshot.Parameters ?? new List<ParameterValueSnapshot>())
    		.Select(x => new ParameterValue
    			{
    				ParameterName = x.Name,
    				Value = x.Value
				});
	}
	
	public string Category { get; set; }
	public string TargetType { get; set; }
    /// <summary>
    /// Nullable, so a logic setting can carry no logic id.
    /// </summary>
    public Guid? LogicId { get; set; }
    public string RawSnippet { get; set; }
    public IEnumerable<ParameterValue> Parameters { get; set; }
}

public class ParameterValue
{
	public string ParameterName { get; set; }
	public string Value { get; set; }
}

/// <summary>
/// Pairs a property key with a logic snippet string.
/// </summary>
public class LogicSnippet
{
	public string PropertyKey { get; set; }
	public string Snippet { get; set; }

	/// <summary>
	/// The parameterless constructor is private, so outside code must supply both values.
	/// </summary>
	private LogicSnippet() { }

	public LogicSnippet(string propertyKey, string logicSnippet)
	{
		PropertyKey = propertyKey;
		Snippet = logicSnippet;
	}
}
