/*
 * A MediatR pipeline step that wraps the rest of the pipeline in a transaction the context tracks,
 * committing when the handler returns and rolling back when it throws. Only the outermost request
 * opens and ends the transaction.
 */
using LorreVex.Share.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace LorreVex.Share.API.Behaviors
{
    /// <summary>
    /// Runs each request inside one database transaction of the context, which also holds its
    /// connection open for the whole handler; a request inside another joins that transaction.
    /// </summary>
    public abstract class TransactionBehaviorBase<TContext, TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TContext : DbContextBase
        where TRequest : IRequest<TResponse>
    {
        private readonly TContext _dbContext;
        private readonly ILogger _logger;

        protected TransactionBehaviorBase(TContext dbContext, ILogger logger)
        {
            _dbContext = dbContext ?? throw new ArgumentNullException(nameof(dbContext));
            _logger = logger;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // A nested request runs inside the outer transaction; the outer call alone commits or
            // rolls back.
            if (_dbContext.HasActiveTransaction)
            {
                return await next();
            }

            var typeName = typeof(TRequest).Name;
            // The transaction is begun inside the strategy's delegate, so each attempt the
            // strategy makes starts its own transaction.
            var strategy = _dbContext.Database.CreateExecutionStrategy();
            return await strategy.ExecuteAsync(async () =>
            {
                var transaction = await _dbContext.BeginTransactionAsync();
                _logger.LogInformation("----- Begin transaction {TransactionId} for {CommandName}", transaction.TransactionId, typeName);
                TResponse response;
                try
                {
                    response = await next();
                }
                catch
                {
                    // Rolls back and clears the context's transaction, then rethrows the handler's
                    // own exception.
                    _dbContext.RollbackTransaction();
                    throw;
                }
                _logger.LogInformation("----- Commit transaction {TransactionId} for {CommandName}", transaction.TransactionId, typeName);
                // CommitTransactionAsync saves pending changes before committing, so the handler's
                // unsaved changes are written.
                await _dbContext.CommitTransactionAsync(transaction);
                return response;
            });
        }
    }
}
