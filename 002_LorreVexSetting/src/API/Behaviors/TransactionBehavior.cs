using MediatR;
using Microsoft.Extensions.Logging;
using LorreVex.Setting.Infrastructure;
using LorreVex.Share.API.Behaviors;

namespace LorreVex.Setting.API.Behaviors
{
    /// <summary>
    /// Binds the shared transaction pipeline behavior to SettingContext, so each MediatR request
    /// runs against the setting database context.
    /// </summary>
    public class TransactionBehavior<TRequest, TResponse>
        : TransactionBehaviorBase<SettingContext, TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        public TransactionBehavior(SettingContext dbContext, ILogger<TransactionBehavior<TRequest, TResponse>> logger) 
            : base(dbContext, logger)
        {
        }
    }
}
