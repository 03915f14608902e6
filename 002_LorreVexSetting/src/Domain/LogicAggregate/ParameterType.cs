/*
 * Enumerates the kinds of logic parameter; every kind except FixedValue carries the variable name
 * that stands for it in a logic's text form.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.LogicAggregate;

public class ParameterType : Enumeration
{
    /// <summary>
    /// Null only for FixedValue, whose token is a literal value rather than a name; LogicParameter
    /// compares tokens against this text.
    /// </summary>
    public string? VariableName { get; private set; }

    protected ParameterType(int id, string name, string? variableName) : base(id, name)
    {
        VariableName = variableName;
    }

    public static ParameterType FixedValue = new(1, nameof(FixedValue), null);
    public static ParameterType Element = new(2, nameof(Element), "elem");
    public static ParameterType Property = new(3, nameof(Property), "value");
    public static ParameterType FirstModelElement = new(4, nameof(FirstModelElement), "source_elem");
    public static ParameterType SecondModelElement = new(5, nameof(SecondModelElement), "target_elem");
    public static ParameterType FirstModelProperty = new(6, nameof(FirstModelProperty), "source");
    public static ParameterType SecondModelProperty = new(7, nameof(SecondModelProperty), "target");
    public static ParameterType Tolerance = new(8, nameof(Tolerance), "tolerance");
}
