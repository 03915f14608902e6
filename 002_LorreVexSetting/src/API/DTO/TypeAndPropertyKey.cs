/*
 * Pairs an element type key with a property key.
 */
namespace LorreVex.Setting.API.DTO;

public class TypeAndPropertyKey
{
    public string TypeKey { get; set; }
    public string PropertyKey { get; set; }
}
