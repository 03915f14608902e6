/*
 * Exception for setting rule violations such as duplicate properties or settings; all three
 * constructors pass their arguments to DomainException.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.Exceptions;

public class SettingDomainException : DomainException
{
    public SettingDomainException()
    {
    }

    public SettingDomainException(string message)
        : base(message)
    {
    }

    public SettingDomainException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
