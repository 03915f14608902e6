/*
 * Holds twelve doubles for a reference plane, parsed from space-separated text and written back
 * with invariant culture; the private constructor throws on any count other than twelve.
 */
using System.Globalization;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Type;
public class ReferencePlane
{
    private const int SIZE = 12;
    private readonly List<double> _elements = new(SIZE);

    private ReferencePlane()
    {
    }
    private ReferencePlane(IEnumerable<double> elements)
    {
        if (elements.Count() != SIZE)
        {
            throw new ReportDomainException($"Reference plane size must be {SIZE}", new ArgumentException(nameof(elements)));
        }

        this._elements.AddRange(elements);
    }

    /// <summary>
    /// Blank text or a token count other than twelve returns null, while any non-numeric token
    /// throws. Thousands separators are accepted, so "1,000" reads as 1000 and ToString later
    /// writes it as "1000".
    /// </summary>
    public static ReferencePlane? Parse(string value)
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

        return new ReferencePlane(spl.Select((x) =>
        {
            if (double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            throw new ReportDomainException("Invalid reference plane value");
        }));
    }

    public override string ToString()
    {
        return string.Join(" ", this._elements.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }
}
