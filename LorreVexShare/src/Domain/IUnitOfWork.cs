namespace LorreVex.Share.Domain
{
    /// <summary>
    /// Saves what the repositories of one scope have tracked, raising their domain events.
    /// </summary>
    public interface IUnitOfWork
    {
        Task<bool> SaveEntitiesAsync(CancellationToken cancellationToken = default);
    }
}
