/*
 * Autofac module that wires up MediatR: the mediator's own types, every request handler and
 * validator in the commands assembly, and a chain of pipeline behaviors. Behaviors are registered
 * as open generics, so each one applies to every request type. The constructor flag decides
 * whether the standalone behavior joins the chain, so the same module serves both modes.
 */
using System.Reflection;
using Autofac;
using MediatR;
using FluentValidation;
using LorreVex.Setting.API.Application.Commands;
using LorreVex.Setting.API.Behaviors;
using LorreVex.Share.API.Behaviors;
using Module = Autofac.Module; 

namespace LorreVex.Setting.API.Infrastructure.AutofacModules;

public class MediatorModule : Module
{
    private readonly bool _isStandalone;

    public MediatorModule(bool isStandalone)
    {
        _isStandalone = isStandalone;
    }
    
	protected override void Load(ContainerBuilder builder)
    {
		// Registers every type in the MediatR assembly under its interfaces, which is how
		// IMediator itself becomes resolvable.
		builder.RegisterAssemblyTypes(typeof(IMediator).GetTypeInfo().Assembly)
			.AsImplementedInterfaces();

        // Register all the Command classes (they implement IRequestHandler) in assembly holding the Commands
        builder.RegisterAssemblyTypes(typeof(ImportSettingCommand).GetTypeInfo().Assembly)
			.AsClosedTypesOf(typeof(IRequestHandler<,>));

        // Only types closed over IValidator<> in the commands assembly are registered, each under
        // the interfaces it implements.
        builder.RegisterAssemblyTypes(typeof(ImportSettingCommand).GetTypeInfo().Assembly)
			.Where(t => t.IsClosedTypeOf(typeof(IValidator<>)))
			.AsImplementedInterfaces();

        // Behaviors are registered in order: logging, validation, the optional standalone
        // behavior, then transaction.
        builder.RegisterGeneric(typeof(LoggingBehavior<,>)).As(typeof(IPipelineBehavior<,>));	
        builder.RegisterGeneric (typeof(ValidatorBehavior<,>)).As(typeof (IPipelineBehavior<,>));	
		// The standalone behavior is registered only when the module was built with isStandalone
		// true; otherwise the chain has three behaviors.
		if (_isStandalone)
			builder.RegisterGeneric (typeof(StandaloneAppBehavior<,>)).As(typeof (IPipelineBehavior<,>));	
		builder.RegisterGeneric (typeof(TransactionBehavior<,>)).As(typeof (IPipelineBehavior<,>));	
	}
}
