using LorreVex.Setting.Infrastructure;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace LorreVex.Setting.API
{
    public static class CustomExtensionMethods
    {
        /// <summary>
        /// Registers SettingContext (scoped) on SQLite; its IMediator comes from the container.
        /// </summary>
        public static IServiceCollection AddCustomDbContext(this IServiceCollection services, string connectionString)
        {
            services.AddDbContext<SettingContext>(options => options.UseSqlite(connectionString));
            return services;
        }
    }
}
