/*
 * A MediatR pipeline step that logs the request's type name and structured content, awaits the
 * rest of the pipeline, then logs the response the same way.
 */
using MediatR;
using Microsoft.Extensions.Logging;

namespace LorreVex.Share.API.Behaviors
{
    /// <summary>
    /// Logs each request before it is handled and its response after.
    /// </summary>
    public class LoggingBehavior<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        private readonly ILogger<LoggingBehavior<TRequest, TResponse>> _logger;

        public LoggingBehavior(ILogger<LoggingBehavior<TRequest, TResponse>> logger)
        {
            _logger = logger;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            _logger.LogInformation("----- Handling command {CommandName} ({@Command})", typeof(TRequest).Name, request);
            // If next throws, the exception passes straight through and no response line is
            // logged.
            var response = await next();
            _logger.LogInformation("----- Command {CommandName} handled - response: {@Response}", typeof(TRequest).Name, response);
            return response;
        }
    }
}
