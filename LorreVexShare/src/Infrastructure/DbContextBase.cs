/*
 * An EF Core context that also acts as the unit of work. SaveEntitiesAsync takes pending domain
 * events off tracked entities, publishes them through the mediator, then saves. The transaction
 * methods keep one current transaction: Begin sets it, and Commit and Rollback end it, always
 * disposing and clearing it so another can begin.
 */
using System.Linq;
using LorreVex.Share.Domain;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;

namespace LorreVex.Share.Infrastructure
{
    /// <summary>
    /// EF Core context that is also the unit of work: saving publishes and clears the domain
    /// events of the tracked entities, and one transaction at a time can be held open.
    /// </summary>
    public abstract class DbContextBase : DbContext, IUnitOfWork
    {
        private readonly IMediator _mediator;
        /// <summary>
        /// Null when no transaction is open; HasActiveTransaction reads this.
        /// </summary>
        private IDbContextTransaction _currentTransaction;

        protected DbContextBase(DbContextOptions options, IMediator mediator) : base(options)
        {
            _mediator = mediator;
        }

        public bool HasActiveTransaction => _currentTransaction != null;

        public IDbContextTransaction GetCurrentTransaction() => _currentTransaction;

        public async Task<bool> SaveEntitiesAsync(CancellationToken cancellationToken = default)
        {
            // Only tracked entries deriving from Entity that have pending events are taken.
            var entities = ChangeTracker.Entries<Entity>()
                .Select(e => e.Entity)
                .Where(e => e.DomainEvents.Any())
                .ToList();
            var domainEvents = entities.SelectMany(e => e.DomainEvents).ToList();
            // Events are cleared before publishing, so a handler that saves again through this
            // context does not publish them a second time.
            entities.ForEach(e => e.ClearDomainEvents());
            foreach (var domainEvent in domainEvents)
            {
                // Events are published one at a time, in order, before the save, so changes made
                // by handlers on this context are saved in the same call.
                await _mediator.Publish(domainEvent, cancellationToken);
            }
            await SaveChangesAsync(cancellationToken);
            return true;
        }

        public async Task<IDbContextTransaction> BeginTransactionAsync()
        {
            // Returns null instead of opening a second transaction.
            if (_currentTransaction != null) return null;
            _currentTransaction = await Database.BeginTransactionAsync();
            return _currentTransaction;
        }

        public async Task CommitTransactionAsync(IDbContextTransaction transaction)
        {
            if (transaction == null) throw new ArgumentNullException(nameof(transaction));
            // Only the transaction this context holds may be committed.
            if (transaction != _currentTransaction) throw new InvalidOperationException($"Transaction {transaction.TransactionId} is not current");
            try
            {
                await SaveChangesAsync();
                await transaction.CommitAsync();
            }
            catch
            {
                // RollbackTransaction already disposes and clears the transaction, so the finally
                // step then finds nothing to dispose.
                RollbackTransaction();
                throw;
            }
            finally
            {
                DisposeTransaction();
            }
        }

        public void RollbackTransaction()
        {
            try
            {
                _currentTransaction?.Rollback();
            }
            finally
            {
                DisposeTransaction();
            }
        }

        private void DisposeTransaction()
        {
            _currentTransaction?.Dispose();
            _currentTransaction = null;
        }
    }
}
