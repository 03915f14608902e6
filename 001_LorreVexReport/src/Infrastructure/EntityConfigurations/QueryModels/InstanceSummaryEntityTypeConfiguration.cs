/*
 * Registers the keyless InstanceSummaryQueryModel with EF Core: five columns and no key, so its
 * rows are read but never tracked or saved.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class InstanceSummaryEntityTypeConfiguration : IEntityTypeConfiguration<InstanceSummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<InstanceSummaryQueryModel> builder)
        {
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.InstanceResultId);
            builder.Property(x => x.FirstInstanceId);
            builder.Property(x => x.SecondInstanceId);
            builder.Property(x => x.Result);
            // The only index is on ConfiguratorFileId; instance ids and Result are not indexed, so
            // filters on them scan the rows that the file id selects.
            builder.HasIndex(x => x.ConfiguratorFileId);
        }
    }
}
