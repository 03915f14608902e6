/*
 * Defines the fixed set of property value kinds as Enumeration instances, each pairing an id and
 * name with a predicate that decides whether a raw string is acceptable. Validate runs that
 * predicate, and SimpleGroupingLogicParameterValue.SetValue calls it before storing a value. Only
 * String, Integer, Boolean and Double check their input; every other kind accepts any string,
 * including null.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeAggregate;

public class ValueType : Enumeration
{
    private readonly Func<string, bool> _validatePredicate;

    public bool Validate(string value)
    {
        return _validatePredicate(value);
    }

    protected ValueType(int id, string name, Func<string, bool> validatePredicate) : base(id, name)
    {
        _validatePredicate = validatePredicate;
    }

    /// <summary>
    /// Rejects null, empty and whitespace-only strings, so " " fails while "a" passes.
    /// </summary>
    public static ValueType String = new ValueType(1, nameof(String), x => !string.IsNullOrWhiteSpace(x));
    /// <summary>
    /// Uses int.TryParse under the current culture: "42" passes, while "4.2" and out-of-range input
    /// such as "3000000000" fail.
    /// </summary>
    public static ValueType Integer = new ValueType(2, nameof(Integer), x => int.TryParse(x, out _));
    public static ValueType Enum = new ValueType(3, nameof(Enum), _ => true);
    /// <summary>
    /// bool.TryParse accepts "true" or "false" in any letter case, with surrounding whitespace
    /// allowed, but rejects "1" and "yes".
    /// </summary>
    public static ValueType Boolean = new ValueType(4, nameof(Boolean), x => bool.TryParse(x, out _));
    /// <summary>
    /// The exact literal "nil" passes, as does any string double.TryParse accepts under the current
    /// culture; the match is case-sensitive, so "NIL" fails.
    /// </summary>
    public static ValueType Double = new ValueType(5, nameof(Double), x => x == "nil" || double.TryParse(x, out _));
    public static ValueType Array3DCoords = new ValueType(6, nameof(Array3DCoords), _ => true);
    public static ValueType Color = new ValueType(7, nameof(Color), _ => true);
    public static ValueType PmiPolyline = new ValueType(8, nameof(PmiPolyline), _ => true);
    public static ValueType Relation = new ValueType(9, nameof(Relation), _ => true);
    public static ValueType Position = new ValueType(10, nameof(Position), _ => true);
    public static ValueType Matrix34 = new ValueType(11, nameof(Matrix34), _ => true);
    public static ValueType Vector = new ValueType(12, nameof(Vector), _ => true);
    public static ValueType BoundingBox = new ValueType(13, nameof(BoundingBox), _ => true);
    public static ValueType ArrayEnum = new ValueType(14, nameof(ArrayEnum), _ => true);
    public static ValueType UserAttrValue = new ValueType(15, nameof(UserAttrValue), _ => true);
    public static ValueType Transparency = new ValueType(16, nameof(Transparency), _ => true);
    public static ValueType Matrix33 = new ValueType(17, nameof(Matrix33), _ => true);
    public static ValueType ArrayObject = new ValueType(18, nameof(ArrayObject), _ => true);
    public static ValueType ArrayString = new ValueType(19, nameof(ArrayString), _ => true);
    public static ValueType ArrayDouble = new ValueType(20, nameof(ArrayDouble), _ => true);
    public static ValueType Matrix = new ValueType(21, nameof(Matrix), _ => true);
    public static ValueType Any = new ValueType(22, nameof(Any), _ => true);
    public static ValueType Array2DCoords = new ValueType(23, nameof(Array2DCoords), _ => true);
    public static ValueType ArrayInteger = new ValueType(24, nameof(ArrayInteger), _ => true);
    public static ValueType Object = new ValueType(25, nameof(Object), _ => true);
    public static ValueType Color255 = new ValueType(26, nameof(Color255), _ => true);
}
