/*
 * Registers the keyless CategorySummaryQueryModel with EF Core and declares its six columns;
 * without a key, its rows are read but never tracked or saved.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class CategorySummaryEntityTypeConfiguration : IEntityTypeConfiguration<CategorySummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<CategorySummaryQueryModel> builder)
        {
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.ElementType);
            builder.Property(x => x.Category);
            builder.Property(x => x.Same);
            builder.Property(x => x.Diff);
            builder.Property(x => x.CantCompare);
            // The composite index covers file, element type and category in that order, so filters
            // on the file id alone can also use it.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.ElementType, x.Category });
        }
    }
}
