/*
 * Registers MediatR's own types under the interfaces they implement. It also registers every
 * closed request handler and validator from the assembly that holds ImportConfiguratorFileCommand.
 * Three open generic pipeline behaviors apply to every request type.
 */
using Autofac;
using MediatR;
using System.Reflection;
using LorreVex.Report.API.Application.Commands;
using LorreVex.Report.API.Behaviors;
using FluentValidation;
using LorreVex.Share.API.Behaviors;

namespace LorreVex.Report.API.Infrastructure.AutofacModules {

    public class MediatorModule : Autofac.Module {
        protected override void Load(ContainerBuilder builder) {
            builder.RegisterAssemblyTypes(typeof(IMediator).GetTypeInfo().Assembly)
                   .AsImplementedInterfaces();
            builder.RegisterAssemblyTypes(typeof(ImportConfiguratorFileCommand).GetTypeInfo().Assembly)
                   .AsClosedTypesOf(typeof(IRequestHandler<,>));
            builder.RegisterAssemblyTypes(typeof(ImportConfiguratorFileCommand).GetTypeInfo().Assembly)
                   .Where(t => t.IsClosedTypeOf(typeof(IValidator<>)))
                   .AsImplementedInterfaces();

            // MediatR runs behaviors in the order they are resolved, so logging wraps validation,
            // which in turn wraps the transaction around the handler. Moving these lines changes
            // that nesting.
            builder.RegisterGeneric(typeof(LoggingBehavior<,>))
                   .As(typeof(IPipelineBehavior<,>));
            builder.RegisterGeneric(typeof(ValidatorBehavior<,>))
                   .As(typeof(IPipelineBehavior<,>));
            builder.RegisterGeneric(typeof(TransactionBehavior<,>))
                   .As(typeof(IPipelineBehavior<,>));
        }
    }

}
