namespace LorreVex.Share.Domain
{
    /// <summary>
    /// Marks the root entity of an aggregate; only roots are loaded and saved through a repository.
    /// </summary>
    public interface IAggregateRoot
    {
    }
}
