/*
 * Domain exception thrown by these types' checks, for example on mismatched element owners or
 * malformed bounding box text.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Report.Domain.Exceptions;
public class ReportDomainException
    : DomainException
{
    public ReportDomainException() { }

    public ReportDomainException(string message)
        : base(message)
    { }

    public ReportDomainException(string message, Exception innerException)
        : base(message, innerException)
    { }
}
