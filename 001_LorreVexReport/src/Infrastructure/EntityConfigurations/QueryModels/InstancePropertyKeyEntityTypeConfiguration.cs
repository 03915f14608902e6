/*
 * Registers the keyless InstancePropertyKeyQueryModel with EF Core; the mapping matches the
 * element property-key one, with instance ids in place of element ids.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class InstancePropertyKeyEntityTypeConfiguration : IEntityTypeConfiguration<InstancePropertyKeyQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<InstancePropertyKeyQueryModel> builder)
        {
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.FirstInstanceId);
            // Each instance id has its own index, so a lookup by either side alone does not depend
            // on the composite index.
            builder.HasIndex(x => x.FirstInstanceId);
            builder.Property(x => x.SecondInstanceId);
            builder.HasIndex(x => x.SecondInstanceId);
            builder.Property(x => x.PropertyKey);
            // The composite index serves the file plus both instance ids and is led by the file
            // id.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstInstanceId, x.SecondInstanceId });
        }
    }
}
