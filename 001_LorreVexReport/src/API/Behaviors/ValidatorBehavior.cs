/*
 * Binds the shared MediatR validation behavior to this service. The injected FluentValidation
 * validators for the request go to the base class, together with a factory that builds a
 * ReportDomainException from its two arguments.
 */
using MediatR;
using Microsoft.Extensions.Logging;
using LorreVex.Report.Domain.Exceptions;
using FluentValidation;
using LorreVex.Share.API.Behaviors;

namespace LorreVex.Report.API.Behaviors
{
    public class ValidatorBehavior<TRequest, TResponse>
        : ValidatorBehaviorBase<TRequest, TResponse>
        where TRequest : IRequest<TResponse>
    {
        public ValidatorBehavior(IValidator<TRequest>[] validators, ILogger<ValidatorBehavior<TRequest, TResponse>> logger) 
            : base((s, e) => new ReportDomainException(s, e),
                  validators, logger)
        {
        }
    }
}
