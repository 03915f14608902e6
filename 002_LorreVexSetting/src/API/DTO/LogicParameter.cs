/*
 * Describes one parameter that a logic accepts.
 */
namespace LorreVex.Setting.API.DTO;

public class LogicParameter
{
	public string DisplayName { get; set; }
    public string ParameterName { get; set; }
    public string ParameterType { get; set; }
    public string ValueType { get; set; }
    /// <summary>
    /// Marks whether users may change the parameter's value.
    /// </summary>
    public bool UserEditable { get; set; }
    public string DefaultValue { get; set; }
}
