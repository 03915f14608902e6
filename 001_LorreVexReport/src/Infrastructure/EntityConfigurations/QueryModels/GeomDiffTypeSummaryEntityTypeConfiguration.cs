/*
 * Registers the keyless GeomDiffTypeSummaryQueryModel with EF Core and declares its six columns
 * and one composite index.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class GeomDiffTypeSummaryEntityTypeConfiguration : IEntityTypeConfiguration<GeomDiffTypeSummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<GeomDiffTypeSummaryQueryModel> builder)
        {
            // Without a key, EF cannot track these rows, so they are read-only query results.
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.ComponentPairId);
            builder.Property(x => x.FirstComponentId);
            builder.Property(x => x.SecondComponentId);
            builder.Property(x => x.GeomDiffType);
            builder.Property(x => x.Diff);
            // This is the same file-then-components composite index as the other pair summaries,
            // so filters on the file id alone can also use it.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstComponentId, x.SecondComponentId });
        }
    }
}
