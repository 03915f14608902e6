/*
 * Registers the keyless TypeSummaryQueryModel with EF Core and declares columns for the file,
 * component pair, both components, ElementType and four integer tallies.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class TypeSummaryEntityTypeConfiguration : IEntityTypeConfiguration<TypeSummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<TypeSummaryQueryModel> builder)
        {
            // HasNoKey means EF builds these rows from queries but does not track, insert, update
            // or delete them.
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.ComponentPairId);
            builder.Property(x => x.FirstComponentId);
            builder.Property(x => x.SecondComponentId);
            builder.Property(x => x.ElementType);
            builder.Property(x => x.Same);
            builder.Property(x => x.Diff);
            builder.Property(x => x.SourceOnly);
            builder.Property(x => x.TargetOnly);

            // The composite index starts with ConfiguratorFileId and then both component ids, so a
            // filter on the file alone, or on the file and components, can use it.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstComponentId, x.SecondComponentId });
        }
    }
}
