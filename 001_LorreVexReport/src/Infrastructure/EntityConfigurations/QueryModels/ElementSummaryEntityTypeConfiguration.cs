/*
 * Registers the keyless ElementSummaryQueryModel with EF Core and declares columns for the file,
 * element result, component pair, both components, both elements, Result and ElementType.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations.QueryModels
{
    /// <summary>
    /// Конфигурация для запроса в EF.
    /// </summary>
    public class ElementSummaryEntityTypeConfiguration : IEntityTypeConfiguration<ElementSummaryQueryModel>
    {
        /// <summary>
        /// Конфигурация для запроса в EF.
        /// </summary>
        public void Configure(EntityTypeBuilder<ElementSummaryQueryModel> builder)
        {
            // With no key, EF reads these rows without tracking them and rejects any attempt to
            // save them.
            builder.HasNoKey();
            builder.Property(x => x.ConfiguratorFileId);
            builder.Property(x => x.ElementResultId);
            builder.Property(x => x.ComponentPairId);
            builder.Property(x => x.FirstComponentId);
            builder.Property(x => x.SecondComponentId);
            builder.Property(x => x.FirstElementId);
            builder.Property(x => x.SecondElementId);
            builder.Property(x => x.Result);
            builder.Property(x => x.ElementType);
            // The index covers the file and component ids only; element ids and ElementType are
            // not indexed here.
            builder.HasIndex(x => new { x.ConfiguratorFileId, x.FirstComponentId, x.SecondComponentId });
        }
    }
}
