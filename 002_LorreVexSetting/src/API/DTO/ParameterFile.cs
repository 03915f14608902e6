/*
 * One section, key and value entry of a parameter file.
 */
namespace LorreVex.Setting.API.DTO;

public class ParameterFile
{
    public string Section { get; set; }
    public string Key { get; set; }
    public string Value { get; set; }
}
