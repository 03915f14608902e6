/*
 * Registers the keyless BrepAttrTypeSummaryQueryModel with EF Core, lists its columns and adds one
 * composite index over the file id and both component ids.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class BrepAttrTypeSummaryEntityTypeConfiguration : IEntityTypeConfiguration<BrepAttrTypeSummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<BrepAttrTypeSummaryQueryModel> builder)
        {
            // HasNoKey makes these rows read-only query results, so EF does not track them and
            // cannot insert, update or delete them.
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.ComponentPairId);
            builder.Property(x => x.FirstComponentId);
            builder.Property(x => x.SecondComponentId);
            builder.Property(x => x.BrepAttrType);
            builder.Property(x => x.Same);
            builder.Property(x => x.Diff);
            builder.Property(x => x.SourceOnly);
            builder.Property(x => x.TargetOnly);

            // ConfiguratorFileId leads the composite index, so lookups by the file alone, or by
            // the file plus both component ids, can use it.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstComponentId, x.SecondComponentId });
        }
    }
}
