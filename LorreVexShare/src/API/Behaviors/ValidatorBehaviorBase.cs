/*
 * A MediatR pipeline step that runs every validator registered for the request and, when any
 * reports errors, logs them and throws the exception built by the subclass's factory; otherwise it
 * passes the request on.
 */
using System.Linq;
using FluentValidation;
using MediatR;
using Microsoft.Extensions.Logging;

namespace LorreVex.Share.API.Behaviors
{
    /// <summary>
    /// Runs every validator of the request before it is handled, and throws the service's own
    /// exception when any fails.
    /// </summary>
    public abstract class ValidatorBehaviorBase<TRequest, TResponse> : IPipelineBehavior<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        /// <summary>
        /// Given the message and a ValidationException holding every failure as the inner
        /// exception, it returns the exception to throw.
        /// </summary>
        private readonly Func<string, Exception, Exception> _exceptionFactory;
        private readonly IValidator<TRequest>[] _validators;
        private readonly ILogger _logger;

        protected ValidatorBehaviorBase(Func<string, Exception, Exception> exceptionFactory, IValidator<TRequest>[] validators, ILogger logger)
        {
            _exceptionFactory = exceptionFactory;
            _validators = validators;
            _logger = logger;
        }

        public async Task<TResponse> Handle(TRequest request, RequestHandlerDelegate<TResponse> next, CancellationToken cancellationToken)
        {
            // Every validator runs synchronously and all their errors are gathered, not just the
            // first failure's.
            var failures = _validators
                .Select(v => v.Validate(request))
                .SelectMany(result => result.Errors)
                .Where(error => error != null)
                .ToList();

            // With no validators, or none reporting errors, the list is empty and the request goes
            // on to the handler.
            if (failures.Any())
            {
                _logger.LogWarning("Validation errors - {CommandType} - Errors: {@ValidationErrors}", typeof(TRequest).Name, failures);
                throw _exceptionFactory($"Command Validation Errors for type {typeof(TRequest).Name}",
                    new ValidationException("Validation exception", failures));
            }

            return await next();
        }
    }
}
