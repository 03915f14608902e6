using MediatR;

namespace LorreVex.Setting.API.Behaviors
{
    /// <summary>
    /// Pipeline step registered only when the service runs standalone (the batch); it hands the
    /// request straight on, as the whole run already shares one context and connection.
    /// </summary>
    public class StandaloneAppBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            return await next();
        }
    }
}
