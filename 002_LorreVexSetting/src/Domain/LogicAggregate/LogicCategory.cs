/*
 * Enumerates the five kinds of logic: extracting elements or a property, sorting, scoring and
 * comparing, each with a fixed id and its own name.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.LogicAggregate;

public class LogicCategory : Enumeration
{
    protected LogicCategory(int id, string name) : base(id, name)
    {
    }

    public static LogicCategory ExtractElements = new(1, nameof(ExtractElements));
    public static LogicCategory ExtractProperty = new(2, nameof(ExtractProperty));
    public static LogicCategory Sort = new(3, nameof(Sort));
    public static LogicCategory Score = new(4, nameof(Score));
    public static LogicCategory Compare = new(5, nameof(Compare));
}
