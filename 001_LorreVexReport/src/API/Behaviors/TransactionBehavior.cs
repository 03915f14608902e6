/*
 * Binds the shared MediatR transaction behavior to ReportContext, so the base class receives this
 * service's database context and a logger typed for this behavior.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using LorreVex.Report.Infrastructure;
using LorreVex.Share.API.Behaviors;

namespace LorreVex.Report.API.Behaviors
{
    public class TransactionBehavior<TRequest, TResponse>
        : TransactionBehaviorBase<ReportContext, TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        public TransactionBehavior(ReportContext dbContext, ILogger<TransactionBehavior<TRequest, TResponse>> logger) 
            : base(dbContext, logger)
        {
        }
    }
}
