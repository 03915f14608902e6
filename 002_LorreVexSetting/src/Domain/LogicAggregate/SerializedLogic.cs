/*
 * Result of Logic.Serialize: logic text, separate tolerance and description.
 */
namespace LorreVex.Setting.Domain.LogicAggregate;

public class SerializedLogic
{
    public string? Logic { get; set; }
    public decimal? Tolerance { get; set; }
    public string? Description { get; set; }
}
