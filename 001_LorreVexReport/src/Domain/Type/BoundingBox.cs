/*
 * Holds six doubles for a bounding box, built from space-separated text or from a list and written
 * back with invariant culture. Both factories go through the private constructor, which throws on
 * any count other than six.
 */
using System.Globalization;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Type;
public class BoundingBox
{
    private const int SIZE = 6;
    private readonly List<double> _elements = new(SIZE);

    private BoundingBox()
    {
    }
    private BoundingBox(IEnumerable<double> elements)
    {
        if (elements.Count() != SIZE)
        {
            throw new ReportDomainException($"Bounding box size must be {SIZE}", new ArgumentException(nameof(elements)));
        }

        this._elements.AddRange(elements);
    }

    /// <summary>
    /// Blank text or a token count other than six returns null, but a non-numeric token throws. For
    /// example "0 0 0 1 2 3" parses; "0  0 0 1 2 3" with a double space splits into seven tokens
    /// and returns null; "1,000" reads as 1000 because thousands separators are allowed.
    /// </summary>
    public static BoundingBox? Parse(string value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        var spl = value.Split(" ");
        if (spl.Length != SIZE)
        {
            return null;
        }

        return new BoundingBox(spl.Select((x) =>
        {
            if (double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            throw new ReportDomainException("Invalid bounding box value");
        }));
    }

    /// <summary>
    /// Null gives null, but a list of the wrong length throws instead.
    /// </summary>
    public static BoundingBox? ParseFromList(IEnumerable<double>? value)
    {
        if (value == null)
        {
            return null;
        }

        return new BoundingBox(value);
    }

    public override string ToString()
    {
        return string.Join(" ", this._elements.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the stored values.
    /// </summary>
    public List<double> ToList()
    {
        return new List<double>(this._elements);
    }
}
