/*
 * Registers the setting service's domain services, repositories, SQLite query objects and
 * application handlers with an Autofac container. The module is built with one connection string.
 * It keeps that string for the query registrations and also writes it into DbConnectionWrapper's
 * static ConnectionString before any registration runs. Autofac calls Load when the module is
 * registered on a ContainerBuilder. Repositories, query objects and handlers are scoped to a
 * lifetime scope, so everything resolved within one scope shares the same instances, while the
 * three domain services get a new instance on each resolution.
 */
using Autofac;
using LorreVex.Setting.API.Application.ApplicationServices;
using LorreVex.Setting.API.Application.ConfigurationFile;
using LorreVex.Setting.API.Application.CustomizeTable;
using LorreVex.Setting.API.Application.CustomizeUtility;
using LorreVex.Setting.API.Application.ParameterFile;
using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.ParameterFileAggregate;
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Infrastructure.Repositories;
using LorreVex.Share.API.Queries;
namespace LorreVex.Setting.API.Infrastructure.AutofacModules
{
    public class ApplicationModule : Autofac.Module
    {
        /// <summary>
        /// Captured by the query and helper factory lambdas in Load. Because it is get-only and set
        /// in the constructor, every instance those lambdas create later receives the same string.
        /// </summary>
        public string QueriesConnectionString { get; }

        public ApplicationModule(string qconstr)
        {
            QueriesConnectionString = qconstr;
            // DbConnectionWrapper.ConnectionString is accessed through the type, so this
            // assignment is process-wide. Constructing a second module with a different string
            // replaces the value for every user of DbConnectionWrapper, not only for this
            // container.
            DbConnectionWrapper.ConnectionString = qconstr;
        }

        protected override void Load(ContainerBuilder builder)
        {
            // Registered without a lifetime, so Autofac's default of a new instance per dependency
            // applies to these three services, unlike the scoped registrations below.
            builder.RegisterType<ElementTypeService>();
            builder.RegisterType<SimpleGroupingLogicService>();
            builder.RegisterType<ConfigurationDomainService>();

            // Each repository is exposed only through its interface and shared within a lifetime
            // scope, so handlers resolved in the same scope receive the same repository instance.
            // Asking the container for the concrete repository class would not resolve.
            builder.RegisterType<ElementTypeRepository>()
                .As<IElementTypeRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<LogicRepository>()
                .As<ILogicRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<SimpleGroupingLogicRepository>()
                .As<ISimpleGroupingLogicRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<DraftRepository>()
                .As<IDraftRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ValidationConfigurationRepository>()
                .As<IValidationConfigurationRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ValidationSettingMasterRepository>()
                .As<IValidationSettingMasterRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ElementTypeSettingRepository>()
                .As<IElementTypeSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<MappingSettingRepository>()
                .As<IMappingSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<GroupingSettingRepository>()
                .As<IGroupingSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ComparingSettingRepository>()
                .As<IComparingSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ExtractionSettingMasterRepository>()
                .As<IExtractionSettingMasterRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ElementExtractionSettingRepository>()
                .As<IElementExtractionSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<PropertyExtractionSettingRepository>()
                .As<IPropertyExtractionSettingRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CustomizeUtilityMasterRepository>()
                .As<ICustomizeUtilityMasterRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CustomizeUtilityRepository>()
                .As<ICustomizeUtilityRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ParameterFileMasterRepository>()
                .As<IParameterFileMasterRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ParameterFileRepository>()
                .As<IParameterFileRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CategoryComparisonFilterRepository>()
                .As<ICategoryComparisonFilterRepository>()
                .InstancePerLifetimeScope();
            builder.RegisterType<EventRepository>()
                .As<IEventRepository>()
                .InstancePerLifetimeScope();

            // The query classes take the connection string in their constructor, so they are
            // registered through factory lambdas rather than RegisterType. The context argument c
            // is not used, and each lifetime scope builds one instance of each query class.
            builder.Register(c => new SqliteElementTypeQueries(QueriesConnectionString))
                .As<IElementTypeQueries>()
                .InstancePerLifetimeScope();
            builder.Register(c => new SqliteLogicQueries(QueriesConnectionString))
                .As<ILogicQueries>()
                .InstancePerLifetimeScope();
            builder.Register(c => new SqliteValidationSettingQueries(QueriesConnectionString))
                .As<IValidationSettingQueries>()
                .InstancePerLifetimeScope();
            builder.Register(c => new SqliteSnapshotQueries(QueriesConnectionString))
                .As<ISnapshotQueries>()
                .InstancePerLifetimeScope();

            // The repository helper is built the same way and receives the same connection string
            // as the query objects.
            builder.Register(c => new SqliteRepositoryHelper(QueriesConnectionString))
                .As<IRepositoryHelper>()
                .InstancePerLifetimeScope();

            // Application services and handlers are registered as their concrete types only, so
            // consumers request the class itself. Each lifetime scope gets one instance, which
            // shares the scoped repositories above.
            builder.RegisterType<ValidationSettingApplicationService>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CustomizeTableHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ElementTypeHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ElementTypeSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<GroupingSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<MappingSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ComparingSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ElementTypeExtractionSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<PropertyExtractionSettingHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<LogicHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CustomizeUtilityHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ParameterFileHandler>()
                .InstancePerLifetimeScope();
            builder.RegisterType<ConfigurationFileExporter>()
                .InstancePerLifetimeScope();
            builder.RegisterType<CategoryComparisonFilterHandler>()
                .InstancePerLifetimeScope();
        }
    }

}
