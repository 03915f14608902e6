/*
 * Chooses between two run modes from the command line. When -i or -o is present, it builds a
 * service provider through BatchServiceProviderFactory and lets BatchController write the
 * presenter cache, returning its code as the exit code. Otherwise it hosts an ASP.NET Core app on
 * Autofac, migrates the SQLite database and serves controllers until shutdown. The invariant
 * culture is set first, so both modes format numbers the same way.
 */
using System.Globalization;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using LorreVex.Report.API.Controllers;
using LorreVex.Report.API.Infrastructure;
using LorreVex.Report.API.Infrastructure.AutofacModules;
using LorreVex.Report.Infrastructure;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.EntityFrameworkCore;

namespace LorreVex.Report.API
{
    /// <summary>
    /// Starts the report web service, or with -i/-o the batch that writes the presenter cache
    /// files.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            // Boxes, points and matrices are written and parsed as culture-dependent number text.
            CultureInfo.DefaultThreadCurrentCulture = CultureInfo.InvariantCulture;
            // DefaultThreadCurrentCulture only covers threads that start later; this line switches
            // the thread already running Main.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;

            var app = new CommandLineApplication { Name = "LorreVex.Report.API" };
            app.HelpOption();
            // ReportController reads a, e and cvWorkFolder, so they are always declared.
            app.Option("-a|--asfalisModuleFolder <DIR>", "asfalis module folder (holds tools/win/cadvalidator/bin)", CommandOptionType.SingleValue);
            app.Option("-e|--settingServiceUrl <URL>", "Setting service base URL, e.g. http://127.0.0.1:5001", CommandOptionType.SingleValue);
            app.Option("--cvWorkFolder <DIR>", "work base folder (default <temp>/Elysium/CvReport)", CommandOptionType.SingleValue);
            var urls = app.Option("--urls <URL>", "listen address (web mode), default http://127.0.0.1:5000", CommandOptionType.SingleValue);
            var database = app.Option("-d|--database <FILE>", "SQLite database file (web default cv-report.db, batch default in memory)", CommandOptionType.SingleValue);
            var input = app.Option("-i|--input <FILE>", "batch: configurator file", CommandOptionType.SingleValue);
            var output = app.Option("-o|--output <DIR>", "batch: output folder of the cache files", CommandOptionType.SingleValue);

            app.OnExecuteAsync(async cancellationToken =>
            {
                // Either batch option alone selects the batch, and the missing one is passed on as
                // null.
                if (input.HasValue() || output.HasValue())
                {
                    // Without -d the batch receives a null connection string instead of the web
                    // default file.
                    var connectionString = database.HasValue() ? $"Data Source={database.Value()}" : null;
                    return await RunBatchAsync(connectionString, input.Value(), output.Value());
                }
                await RunWebAsync(app, $"Data Source={database.Value() ?? "cv-report.db"}", urls.Value() ?? "http://127.0.0.1:5000");
                return 0;
            });
            // The value returned by the OnExecuteAsync handler becomes the exit code; web mode
            // reaches its 0 only after the host stops.
            return app.Execute(args);
        }

        private static async Task<int> RunBatchAsync(string connectionString, string configuratorFilePath, string outputDir)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            var factory = new BatchServiceProviderFactory(connectionString);
            var serviceProvider = factory.CreateServiceProvider(factory.CreateBuilder(services));
            // Disposed when the batch returns or throws.
            using var batchController = new BatchController(serviceProvider);
            return await batchController.CreatePresenterCacheAsync(configuratorFilePath, outputDir);
        }

        private static async Task RunWebAsync(CommandLineApplication app, string connectionString, string urls)
        {
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(urls);
            builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
            builder.Host.ConfigureContainer<ContainerBuilder>(container =>
            {
                container.RegisterModule(new MediatorModule());
                container.RegisterModule(new ApplicationModule(connectionString));
            });
            // Makes the parsed application injectable, so options that have no local variable here
            // stay reachable after parsing.
            builder.Services.AddSingleton(app);
            builder.Services.AddCustomDbContext(connectionString);
            builder.Services.AddControllers();
            builder.Services.AddSwaggerGen();

            var webApp = builder.Build();
            using (var scope = webApp.Services.CreateScope())
            {
                // Runs inside a scope because ReportContext is registered as scoped, and before
                // RunAsync so the schema exists when the first request arrives.
                scope.ServiceProvider.GetRequiredService<ReportContext>().Database.Migrate();
            }

            webApp.UseSwagger();
            webApp.UseSwaggerUI();
            webApp.MapControllers();
            // Adds the conventional controller/action route next to the attribute routes mapped by
            // MapControllers.
            webApp.MapDefaultControllerRoute();
            await webApp.RunAsync();
        }
    }
}
