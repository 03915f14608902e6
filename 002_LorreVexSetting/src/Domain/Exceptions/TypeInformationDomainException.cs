/*
 * A separate DomainException subtype with the same three pass-through constructors, so callers can
 * catch it apart from SettingDomainException.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.Exceptions;

public class TypeInformationDomainException : DomainException
{
    public TypeInformationDomainException()
    {
    }

    public TypeInformationDomainException(string message)
        : base(message)
    {
    }

    public TypeInformationDomainException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
