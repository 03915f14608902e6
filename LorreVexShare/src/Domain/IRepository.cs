namespace LorreVex.Share.Domain
{
    /// <summary>
    /// A repository of one aggregate root type.
    /// </summary>
    public interface IRepository<T> where T : IAggregateRoot
    {
        IUnitOfWork UnitOfWork { get; }
    }
}
