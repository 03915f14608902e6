/*
 * Holds sixteen doubles for an instance matrix, parsed from space-separated text and written back
 * with invariant culture; the private constructor throws on any count other than sixteen.
 */
using System.Globalization;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Type;
public class InstanceMatrix
{
    private const int SIZE = 16;
    private readonly List<double> _elements = new(SIZE);

    private InstanceMatrix()
    {
    }
    private InstanceMatrix(IEnumerable<double> elements)
    {
        if (elements.Count() != SIZE)
        {
            throw new ReportDomainException($"Instance matrix size must be {SIZE}", new ArgumentException(nameof(elements)));
        }

        this._elements.AddRange(elements);
    }

    /// <summary>
    /// Blank text or a token count other than sixteen returns null, while a non-numeric token
    /// throws a ReportDomainException, so a wrong shape and a bad number are reported differently.
    /// </summary>
    public static InstanceMatrix? Parse(string value)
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

        return new InstanceMatrix(spl.Select((x) =>
        {
            if (double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            throw new ReportDomainException("Invalid instance matrix value");
        }));
    }

    /// <summary>
    /// Writes each value with invariant culture, so a matrix parsed from "1,000 ..." is written
    /// back with "1000" and no separator.
    /// </summary>
    public override string ToString()
    {
        return string.Join(" ", this._elements.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }
}
