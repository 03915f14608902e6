/*
 * Wires the report API's data access into Autofac by mapping each query, repository and handler
 * interface to one concrete class. Every registration lives for one lifetime scope, so all
 * resolutions inside the same scope share one instance. The connection string given to the
 * constructor is stored and handed only to the configurator file queries class. Each type is
 * registered through As<>, so it resolves only through its interface, not by its own class.
 */
using Autofac;
using Autofac.Core;
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Report.Domain.ComparableModel.ModelAggregate;
using LorreVex.Report.Domain.Compare.BrepAttrResultAggregate;
using LorreVex.Report.Domain.Compare.ComponentResultAggregate;
using LorreVex.Report.Domain.Compare.ElementResultAggregate;
using LorreVex.Report.Domain.Compare.GeomDiffResultAggregate;
using LorreVex.Report.Domain.Compare.InstanceResultAggregate;
using LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.ElementTypeSettingAggregate;
using LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;
using LorreVex.Report.Domain.Information.ValidationSettingAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Report.Domain.Mapping.ElementPairAggregate;
using LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
using LorreVex.Report.Domain.Mapping.InstancePairAggregate;
using LorreVex.Report.Domain.PreviewMasterAggregate;
using LorreVex.Report.Infrastructure.Repositories;
using LorreVex.Report.API.Application;
using LorreVex.Report.API.Queries;

namespace LorreVex.Report.API.Infrastructure.AutofacModules {

    public class ApplicationModule : Autofac.Module {
        /// <summary>
        /// Read when the queries class is resolved, not at registration; it does not change after
        /// construction.
        /// </summary>
        public string QueriesConnectionString { get; }

        public ApplicationModule(string qconstr) {
            QueriesConnectionString = qconstr;
        }

        /// <summary>
        /// Autofac calls this when the module is added to a container builder. Each interface here
        /// is registered once, so no registration overrides another.
        /// </summary>
        protected override void Load(ContainerBuilder builder) {
            // The ResolvedParameter matches only a string constructor parameter named exactly
            // connectionString. If that parameter were renamed in the queries class, the match
            // would stop and Autofac could not resolve the string. The queries class's other
            // constructor parameters still come from the container.
            builder.RegisterType<SqliteConfiguratorFileQueries>()
                   .As<IConfiguratorFileQueries>()
                   .WithParameter(new ResolvedParameter(
                       (pi, ctx) => pi.ParameterType == typeof(string) && pi.Name == "connectionString",
                       (pi, ctx) => QueriesConnectionString))
                   .InstancePerLifetimeScope();

            // Preview master and configurator file repositories, one instance per scope like the
            // rest.
            builder.RegisterType<PreviewMasterRepository>().As<IPreviewMasterRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ConfiguratorFileRepository>().As<IConfiguratorFileRepository>()
                   .InstancePerLifetimeScope();

            // Repositories for the model and its instances, components and elements.
            builder.RegisterType<ModelRepository>().As<IModelRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<InstanceRepository>().As<IInstanceRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ComponentRepository>().As<IComponentRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ElementRepository>().As<IElementRepository>()
                   .InstancePerLifetimeScope();

            // Repositories for component, element and instance pairs.
            builder.RegisterType<ComponentPairRepository>().As<IComponentPairRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ElementPairRepository>().As<IElementPairRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<InstancePairRepository>().As<IInstancePairRepository>()
                   .InstancePerLifetimeScope();
            
            // Repositories for the per-kind comparison results, the integrated results and the
            // grouping results.
            builder.RegisterType<ElementResultRepository>().As<IElementResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<InstanceResultRepository>().As<IInstanceResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<BrepAttrResultRepository>().As<IBrepAttrResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<GeomDiffResultRepository>().As<IGeomDiffResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ComponentResultRepository>().As<IComponentResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<IntegratedResultRepository>().As<IIntegratedResultRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<GroupingResultRepository>().As<IGroupingResultRepository>()
                   .InstancePerLifetimeScope();

            // Repositories for element type settings, execution properties and validation
            // settings.
            builder.RegisterType<ElementTypeSettingRepository>().As<IElementTypeSettingRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ExecutionPropertyRepository>().As<IExecutionPropertyRepository>()
                   .InstancePerLifetimeScope();
            builder.RegisterType<ValidationSettingRepository>().As<IValidationSettingRepository>()
                   .InstancePerLifetimeScope();

            // The preview data handler shares the scope, so any repository it takes through its
            // constructor is the same instance that other resolutions in that scope receive.
            builder.RegisterType<PreviewDataHandler>().As<IPreviewDataHandler>()
                   .InstancePerLifetimeScope();
        }
    }
}
