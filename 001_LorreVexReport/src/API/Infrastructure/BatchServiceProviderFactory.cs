/*
 * Builds the app's dependency container with Autofac. CreateBuilder registers services on the
 * framework collection, copies them into an Autofac builder and adds the mediator and application
 * modules. CreateServiceProvider then builds the container that CreateBuilder returned.
 */
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using LorreVex.Report.API.Infrastructure.AutofacModules;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace LorreVex.Report.API.Infrastructure
{
    internal class BatchServiceProviderFactory : IServiceProviderFactory<ContainerBuilder>
        {
            /// <summary>
            /// Kept when the constructor gets a null, empty or whitespace connection string.
            /// </summary>
            private readonly string _connectionString = "Data Source=:memory:";

            public BatchServiceProviderFactory(string connectionString)
            {
                if (!string.IsNullOrWhiteSpace(connectionString))
                {
                    _connectionString = connectionString;
                }
            }

            public ContainerBuilder CreateBuilder(IServiceCollection services)
            {
                // This must run before Populate, or its registrations would not be copied into
                // Autofac.
                services.AddCustomDbContext(_connectionString);
                var builder = new ContainerBuilder();
                builder.Populate(services);
                // Modules registered after Populate win in Autofac when they register the same
                // service as the copied collection.
                builder.RegisterModule(new MediatorModule());
                builder.RegisterModule(new ApplicationModule(_connectionString));
                return builder;
            }

            public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder)
            {
                // Build can only be called once per builder.
                return new AutofacServiceProvider(containerBuilder.Build());
            }
        }
}
