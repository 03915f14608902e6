/*
 * Defines the Entity Framework Core model for settings. It covers aggregate tables, the event log
 * and the revision snapshot tables that the repositories write to. Each DbSet has one
 * configuration class applied in OnModelCreating, in the same order the properties are declared.
 * The repositories share one instance of this context and use it as their unit of work.
 * SettingContextDesignFactory builds an instance for EF Core design-time tools without the
 * application's service setup.
 */
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.ParameterFileAggregate;
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Infrastructure;
using MediatR;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Design;

namespace LorreVex.Setting.Infrastructure;

public class SettingContext : DbContextBase
{
    /// <summary>
    /// Event log rows that the event repository adds.
    /// </summary>
    public DbSet<EventEntity> Events { get; set; }
    public DbSet<ElementType> ElementTypes { get; set; }
    public DbSet<Logic> Logics { get; set; }
    public DbSet<SimpleGroupingLogic> SimpleGroupingLogics { get; set; }
    public DbSet<ValidationConfiguration> ValidationConfigurations { get; set; }
    public DbSet<Draft> Drafts { get; set; }
    public DbSet<ValidationSettingMaster> ValidationSettingMasters { get; set; }
#pragma warning disable CS0618 // クラスまたはメンバーが旧型式です
    /// <summary>
    /// Snapshot tables hold one row per draft, revision and identifying key.
    /// ComparingSettingRepository fills ComparingSettingSnapshots at the events' base revision plus
    /// one.
    /// </summary>
    public DbSet<ElementTypeSettingSnapshotEntity> ElementTypeSettingSnapshots { get; set; }
    public DbSet<MappingSettingSnapshotEntity> MappingSettingSnapshots { get; set; }
    public DbSet<GroupingSettingSnapshotEntity> GroupingSettingSnapshots { get; set; }
    public DbSet<ComparingSettingSnapshotEntity> ComparingSettingSnapshots { get; set; }
#pragma warning restore CS0618 // クラスまたはメンバーが旧型式です
    public DbSet<ExtractionSettingMaster> ExtractionSettingMasters { get; set; }
#pragma warning disable CS0618 // クラスまたはメンバーが旧型式です
    public DbSet<ElementExtractionSettingSnapshotEntity> ElementExtractionSettingSnapshots { get; set; }
    public DbSet<PropertyExtractionSettingSnapshotEntity> PropertyExtractionSettingSnapshots { get; set; }
#pragma warning restore CS0618 // クラスまたはメンバーが旧型式です
    public DbSet<CustomizeUtilityMaster> CustomizeUtilityMasters { get; set; }
    public DbSet<CustomizeUtility> CustomizeUtilities { get; set; }
    public DbSet<ParameterFileMaster> ParameterFileMasters { get; set; }
    public DbSet<ParameterFile> ParameterFiles { get; set; }
#pragma warning disable CS0618 // クラスまたはメンバーが旧型式です
    /// <summary>
    /// Filled by CategoryComparisonFilterRepository. Rows are matched by draft, revision and unique
    /// key.
    /// </summary>
    public DbSet<CategoryComparisonFilterSnapshotEntity> CategoryComparisonFilterSnapshots { get; set; }
#pragma warning restore CS0618 // クラスまたはメンバーが旧型式です

    /// <summary>
    /// The options and mediator go straight to DbContextBase. The constructor adds no setup of its
    /// own.
    /// </summary>
    public SettingContext(DbContextOptions<SettingContext> options, IMediator mediator) : base(options, mediator)
    {
    }

    /// <summary>
    /// Each entity's table, keys and columns come from its configuration class. A new DbSet without
    /// a matching ApplyConfiguration call here falls back to EF Core conventions alone.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.ApplyConfiguration(new EventEntityTypeConfiguration());

        modelBuilder.ApplyConfiguration(new ElementTypeEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new LogicEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new SimpleGroupingLogicEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ValidationConfigurationEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new DraftEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ValidationSettingMasterEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ElementTypeSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new MappingSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new GroupingSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ComparingSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ExtractionSettingMasterEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ElementExtractionSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new PropertyExtractionSettingSnapshotEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new CustomizeUtilityMasterEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new CustomizeUtilityEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ParameterFileMasterEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new ParameterFileEntityTypeConfiguration());
        modelBuilder.ApplyConfiguration(new CategoryComparisonFilterSnapshotEntityTypeConfiguration());
    }
}

/// <summary>
/// EF Core design-time tools, such as migrations, discover this factory and use it in place of the
/// application's dependency injection.
/// </summary>
public class SettingContextDesignFactory : IDesignTimeDbContextFactory<SettingContext>
{
    public SettingContext CreateDbContext(string[] args)
    {
        var optionsBuilder = new DbContextOptionsBuilder<SettingContext>();
        // Design time always uses SQLite. The data source is a relative file name, so it resolves
        // against the tool's working directory.
        optionsBuilder.UseSqlite("Data Source=cv-setting.db");

        // No real mediator exists at design time, so DesignTimeDbContextHelper.NoMediator fills
        // the constructor's IMediator parameter.
        return new SettingContext(optionsBuilder.Options, new DesignTimeDbContextHelper.NoMediator());
    }
}
