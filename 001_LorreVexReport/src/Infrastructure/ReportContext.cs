/*
 * Maps the report's domain aggregates and summary query models onto one EF Core context. The
 * column and key mapping of each type is left to a dedicated configuration class, applied when the
 * model is built. Repositories take this context in their constructors and hand it back as their
 * IUnitOfWork. Entities staged through any repositories that share an instance therefore sit in
 * one change tracker until that context saves. The nested factory builds a context against a local
 * SQLite file, so EF Core design-time tools can get one without the application's service setup.
 */
using LorreVex.Report.Domain.ComparableModel;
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
using LorreVex.Report.Infrastructure.EntityConfigurations;
using LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels;
using MediatR;
using Microsoft.EntityFrameworkCore;
using LorreVex.Share.Infrastructure;
using Microsoft.EntityFrameworkCore.Design;
using Microsoft.EntityFrameworkCore.Infrastructure;

namespace LorreVex.Report.Infrastructure
{
    /// <summary>
    /// Derives from DbContextBase, which receives the mediator along with the options; every
    /// repository below returns this type as its IUnitOfWork, so it has to stay usable as one.
    /// </summary>
    public class ReportContext : DbContextBase
    {
        /// <summary>
        /// Nineteen sets back the domain aggregates that the repositories write and read; each has
        /// a matching entity type configuration applied in OnModelCreating.
        /// </summary>
        public DbSet<PreviewMaster> PreviewMasters { get; set; }
        public DbSet<ConfiguratorFile> ConfiguratorFiles { get; set; }
        public DbSet<Model> Models { get; set; }
        public DbSet<Instance> Instances { get; set; }
        public DbSet<Component> Components { get; set; }
        public DbSet<Element> Elements { get; set; }
        public DbSet<ComponentPair> ComponentPairs { get; set; }
        public DbSet<ElementPair> ElementPairs { get; set; }
        public DbSet<InstancePair> InstancePairs { get; set; }
        public DbSet<ElementResult> ElementResults { get; set; }
        public DbSet<InstanceResult> InstanceResults { get; set; }
        public DbSet<BrepAttrResult> BrepAttrResults { get; set; }
        public DbSet<GeomDiffResult> GeomDiffResults { get; set; }
        public DbSet<ComponentResult> ComponentResults { get; set; }
        public DbSet<IntegratedResult> IntegratedResults { get; set; }
        public DbSet<GroupingResult> GroupingResults { get; set; }
        public DbSet<ElementTypeSetting> ElementTypeSettings { get; set; }
        public DbSet<ExecutionProperty> ExecutionProperties { get; set; }
        public DbSet<ValidationSetting> ValidationSettings { get; set; }
        
        /// <summary>
        /// These nine summary and property-key sets hold query models rather than aggregates; their
        /// mapping comes from the last nine configurations applied in OnModelCreating.
        /// </summary>
        public DbSet<ComponentSummaryQueryModel> ComponentSummaries { get; set; }
        public DbSet<TypeSummaryQueryModel> TypeSummaries { get; set; }
        public DbSet<ElementSummaryQueryModel> ElementSummaries { get; set; }
        public DbSet<InstanceSummaryQueryModel> InstanceSummaries { get; set; }
        public DbSet<CategorySummaryQueryModel> CategorySummaries { get; set; }
        public DbSet<GeomDiffTypeSummaryQueryModel> GeomDiffTypeSummaries { get; set; }
        public DbSet<BrepAttrTypeSummaryQueryModel> BrepAttrTypeSummaries { get; set; }
        public DbSet<ElementPropertyKeyQueryModel> ElementPropertyKeys { get; set; }
        public DbSet<InstancePropertyKeyQueryModel> InstancePropertyKeys { get; set; }


        /// <summary>
        /// Options are typed to ReportContext so dependency injection can resolve them for this
        /// context specifically; both the options and the mediator go straight to the base
        /// constructor.
        /// </summary>
        public ReportContext(DbContextOptions<ReportContext> options, IMediator mediator) : base(options, mediator)
        {
        }

        /// <summary>
        /// Applies one configuration per DbSet declared above, aggregates first and query models
        /// last; a type added to the context without an entry here is mapped without its
        /// configuration class.
        /// </summary>
        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            modelBuilder.ApplyConfiguration(new PreviewMasterEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ConfiguratorFileEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ModelEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new InstanceEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ComponentEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ComponentPairEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementPairEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new InstancePairEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new InstanceResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new BrepAttrResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new GeomDiffResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ComponentResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new IntegratedResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new GroupingResultEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementTypeSettingEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ExecutionPropertyEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ValidationSettingEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ComponentSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new TypeSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new InstanceSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new CategorySummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new GeomDiffTypeSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new BrepAttrTypeSummaryEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new ElementPropertyKeyEntityTypeConfiguration());
            modelBuilder.ApplyConfiguration(new InstancePropertyKeyEntityTypeConfiguration());
        }
        
        /// <summary>
        /// EF Core design-time tooling, such as migrations commands, looks for
        /// IDesignTimeDbContextFactory implementations and uses them to build the context outside
        /// the running application.
        /// </summary>
        public class ReportContextDesignFactory : IDesignTimeDbContextFactory<ReportContext>
        {
            public ReportContext CreateDbContext(string[] args)
            {
                // The data source is a relative path, so the SQLite file cv-report.db resolves
                // against the tool's working directory and lands wherever the command is run from.
                var optionsBuilder =
                    new DbContextOptionsBuilder<ReportContext>()
                        .UseSqlite("Data Source=cv-report.db");

                // No real mediator exists at design time, so the helper's NoMediator fills the
                // constructor's IMediator parameter.
                return new ReportContext(optionsBuilder.Options, new DesignTimeDbContextHelper.NoMediator());
            }
        }
    }
}
