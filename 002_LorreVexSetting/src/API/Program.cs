/*
 * Parses the command line and runs either a batch or the web service. Any of -i, -p or -o selects
 * the batch, which builds a provider from BatchServiceProviderFactory, creates BatchController
 * with the template folder and returns its result as the exit code. Otherwise an ASP.NET Core host
 * with Autofac, Serilog console logging and Newtonsoft JSON is built, and the SQLite database is
 * migrated and seeded from the template folder before controllers are served. The template folder
 * is resolved once and used by both modes.
 */
using Autofac;
using Autofac.Extensions.DependencyInjection;
using LorreVex.Setting.API.Controllers;
using LorreVex.Setting.API.Infrastructure;
using LorreVex.Setting.API.Infrastructure.AutofacModules;
using LorreVex.Setting.Infrastructure;
using LorreVex.Share.Utils;
using McMaster.Extensions.CommandLineUtils;
using Microsoft.EntityFrameworkCore;
using Serilog;

namespace LorreVex.Setting.API
{
    /// <summary>
    /// Starts the setting web service, or with -i/-p/-o the batch that imports a customize table
    /// (and parameter file) and writes the setting cache files.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            var app = new CommandLineApplication { Name = "LorreVex.Setting.API" };
            app.HelpOption();
            var urls = app.Option("--urls <URL>", "listen address (web mode), default http://127.0.0.1:5001", CommandOptionType.SingleValue);
            var database = app.Option("-d|--database <FILE>", "SQLite database file (web default cv-setting.db, batch default in memory)", CommandOptionType.SingleValue);
            var templateDir = app.Option("-t|--templateDir <DIR>", "folder of preset_logic.json and simple_grouping_logic.json (default Template beside the program)", CommandOptionType.SingleValue);
            var input = app.Option("-i|--customizeTable <FILE>", "batch: customize table (.csv)", CommandOptionType.SingleValue);
            var parameterFile = app.Option("-p|--parameterFile <FILE>", "batch: parameter file (.prm)", CommandOptionType.SingleValue);
            var output = app.Option("-o|--output <DIR>", "batch: output folder of the cache files", CommandOptionType.SingleValue);

            app.OnExecuteAsync(async cancellationToken =>
            {
                // Resolved against AppContext.BaseDirectory, the program's own folder, so a run
                // from another working directory still finds Template beside the executable.
                var template = templateDir.Value() ?? Path.Combine(AppContext.BaseDirectory, "Template");
                // Any one of the three batch options selects the batch, and unset ones are passed
                // as null.
                if (input.HasValue() || parameterFile.HasValue() || output.HasValue())
                {
                    // Without -d the batch gets a null connection string rather than the web
                    // default file.
                    var connectionString = database.HasValue() ? $"Data Source={database.Value()}" : null;
                    return await RunBatchAsync(connectionString, template, input.Value(), parameterFile.Value(), output.Value());
                }
                await RunWebAsync($"Data Source={database.Value() ?? "cv-setting.db"}", template, urls.Value() ?? "http://127.0.0.1:5001");
                return 0;
            });
            // The handler's value becomes the process exit code.
            return app.Execute(args);
        }

        private static async Task<int> RunBatchAsync(string connectionString, string templateDir, string customizeTablePath, string prmFilePath, string outputDir)
        {
            var services = new ServiceCollection();
            services.AddLogging();
            var factory = new BatchServiceProviderFactory(connectionString);
            var serviceProvider = factory.CreateServiceProvider(factory.CreateBuilder(services));
            BatchController batchController;
            try
            {
                // Only construction is guarded; a failure here ends the run with ErrorExit, and no
                // batch work is done.
                batchController = new BatchController(serviceProvider, templateDir);
            }
            catch (Exception e)
            {
                // Migrating or seeding failed before the batch could start.
                BatchFuncs.WriteLog($"[ERROR] CreateSettingCache setup failed ({e.Message})\n{e.StackTrace}", false);
                return (int)BatchResults.ErrorExit;
            }
            // Disposes the controller once the batch finishes; exceptions from the batch itself
            // are not caught in this method.
            using (batchController)
            {
                return await batchController.CreateSettingCacheAsync(customizeTablePath, prmFilePath, outputDir);
            }
        }

        private static async Task RunWebAsync(string connectionString, string templateDir, string urls)
        {
            // Draft logs through the static Serilog logger, so it is the one the host uses too.
            Log.Logger = new LoggerConfiguration().WriteTo.Console().CreateLogger();
            var builder = WebApplication.CreateBuilder();
            builder.WebHost.UseUrls(urls);
            // UseSerilog without arguments takes the static Log.Logger, so the logger must be
            // assigned before this call.
            builder.Host.UseSerilog();
            builder.Host.UseServiceProviderFactory(new AutofacServiceProviderFactory());
            builder.Host.ConfigureContainer<ContainerBuilder>(container =>
            {
                container.RegisterModule(new MediatorModule(false));
                container.RegisterModule(new ApplicationModule(connectionString));
            });
            // Given the same connection string as ApplicationModule above.
            builder.Services.AddCustomDbContext(connectionString);
            // camelCase JSON through Newtonsoft, whose attributes the DTOs carry.
            builder.Services.AddControllers().AddNewtonsoftJson();

            var webApp = builder.Build();
            using (var scope = webApp.Services.CreateScope())
            {
                var context = scope.ServiceProvider.GetRequiredService<SettingContext>();
                // Migration comes before seeding so the seed writes into an up-to-date schema; the
                // scope, and with it the context, is disposed before the host runs.
                context.Database.Migrate();
                new SettingContextSeed().Seed(context, scope.ServiceProvider, webApp.Environment,
                    templateDir, scope.ServiceProvider.GetRequiredService<ILogger<SettingContextSeed>>());
            }

            webApp.MapControllers();
            await webApp.RunAsync();
        }
    }
}
