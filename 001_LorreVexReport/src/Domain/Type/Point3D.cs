/*
 * Holds three coordinates of a point, built from space-separated text or a list and written back
 * with invariant culture; the private constructor throws on any count other than three.
 */
using System.Globalization;
using LorreVex.Report.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Type;
public class Point3D
{
    private const int SIZE = 3;
    private readonly List<double> _elements = new(SIZE);

    private Point3D()
    {
    }
    private Point3D(IEnumerable<double> elements)
    {
        if (elements.Count() != SIZE)
        {
            throw new ReportDomainException($"Point3D size must be {SIZE}", new ArgumentException(nameof(elements)));
        }

        this._elements.AddRange(elements);
    }

    /// <summary>
    /// For example "1.5 -2 3e2" gives (1.5, -2, 300); "1 2" returns null; "1 x 3" throws a
    /// ReportDomainException.
    /// </summary>
    public static Point3D? Parse(string value)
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

        return new Point3D(spl.Select((x) =>
        {
            if (double.TryParse(x, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out var result))
            {
                return result;
            }
            throw new ReportDomainException("Invalid point3d value");
        }));
    }

    /// <summary>
    /// Unlike Parse, a non-null list of the wrong length throws rather than returning null.
    /// </summary>
    public static Point3D? ParseFromList(IEnumerable<double>? value)
    {
        if (value == null)
        {
            return null;
        }

        return new Point3D(value);
    }

    public override string ToString()
    {
        return string.Join(" ", this._elements.Select(x => x.ToString(CultureInfo.InvariantCulture)));
    }

    /// <summary>
    /// Returns a copy, so callers cannot change the stored coordinates.
    /// </summary>
    public List<double> ToList()
    {
        return new List<double>(this._elements);
    }
}
