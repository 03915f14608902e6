/*
 * Builds the Autofac-backed service provider for batch runs. CreateBuilder adds the database
 * context, copies the services into a ContainerBuilder and registers the mediator and application
 * modules. CreateServiceProvider then builds the container from that builder.
 */
using System;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using LorreVex.Setting.API.Infrastructure.AutofacModules;
using Microsoft.Extensions.DependencyInjection;
namespace LorreVex.Setting.API.Infrastructure
{
    internal class BatchServiceProviderFactory : IServiceProviderFactory<ContainerBuilder>
    {
        private readonly string _connectionString = "Data Source=:memory:";


        public BatchServiceProviderFactory(string connectionString)
        {
            // A null, empty or whitespace argument keeps the in-memory SQLite default.
            if (!string.IsNullOrWhiteSpace(connectionString))
            {
                this._connectionString = connectionString;
            }
        }

        public ContainerBuilder CreateBuilder(IServiceCollection services)
        {
            // dbcontext
            services.AddCustomDbContext(_connectionString);

            //Create the Autofac container builder.
            var builder = new ContainerBuilder();
            // Populate copies only the services registered so far, so the context must be added
            // before this call.
            builder.Populate(services);

            //Add other modules
            builder.RegisterModule(new MediatorModule(true));
            builder.RegisterModule(new ApplicationModule(_connectionString));

            return builder;
        }

        public IServiceProvider CreateServiceProvider(ContainerBuilder containerBuilder)
        {
            return new AutofacServiceProvider(containerBuilder.Build());
        }
    }
}
