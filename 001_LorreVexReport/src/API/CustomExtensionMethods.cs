using LorreVex.Report.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace LorreVex.Report.API
{
    public static class CustomExtensionMethods
    {
        /// <summary>
        /// Registers ReportContext (scoped) on SQLite; its IMediator comes from the container.
        /// </summary>
        public static IServiceCollection AddCustomDbContext(this IServiceCollection services, string connectionString)
        {
            services.AddDbContext<ReportContext>(options => options.UseSqlite(connectionString));
            return services;
        }
    }
}
