/*
 * Logic definitions for serialization: a general logic with a category, a compare logic without
 * one, and a user-defined logic that adds its function body.
 */
namespace LorreVex.Setting.API.DTO;

public class Logic
{
    public Guid Id { get; set; }
    public string Category { get; set; }
    public string TargetType { get; set; }
    public bool IsDefault { get; set; }
    public string DisplayName { get; set; }        
    public string FunctionName { get; set; }        
    public string Description { get; set; }        
    public List<LogicParameter> Parameters { get; set; }
}

/// <summary>
/// Same shape as Logic without Category.
/// </summary>
public class CompareLogic
{
    public Guid Id { get; set; }
    public string TargetType { get; set; }
    public bool IsDefault { get; set; }
    public string DisplayName { get; set; }        
    public string FunctionName { get; set; }
    public string Description { get; set; }        
    public List<LogicParameter> Parameters { get; set; }
}

/// <summary>
/// Adds the function body text on top of every Logic field.
/// </summary>
public class UserDefinedLogic : Logic
{
	public string FunctionBody { get; set; }	
}
