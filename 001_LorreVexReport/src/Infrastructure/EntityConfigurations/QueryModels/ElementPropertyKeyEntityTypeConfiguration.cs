/*
 * Registers the keyless ElementPropertyKeyQueryModel with EF Core and gives it three indexes: one
 * on each element id and one composite.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class ElementPropertyKeyEntityTypeConfiguration : IEntityTypeConfiguration<ElementPropertyKeyQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<ElementPropertyKeyQueryModel> builder)
        {
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.FirstElementId);
            // A separate index on each element id lets a lookup by either side alone avoid the
            // composite index, which leads with ConfiguratorFileId.
            builder.HasIndex(x => x.FirstElementId);
            builder.Property(x => x.SecondElementId);
            builder.HasIndex(x => x.SecondElementId);
            builder.Property(x => x.PropertyKey);
            // The composite index serves lookups by the file plus both element ids.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstElementId, x.SecondElementId });
        }
    }
}
