namespace LorreVex.Share.Domain
{
    /// <summary>
    /// Base of the services' domain exceptions.
    /// </summary>
    public class DomainException : Exception
    {
        public DomainException()
        { }

        public DomainException(string message)
            : base(message)
        { }

        public DomainException(string message, Exception innerException)
            : base(message, innerException)
        { }
    }
}
