/*
 * Maps ElementPair, which sits under a component pair via the indexed OwnerComponentPairId and
 * holds two optional element ids.
 */
using LorreVex.Report.Domain.Mapping.ElementPairAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ElementPairEntityTypeConfiguration : IEntityTypeConfiguration<ElementPair>
    {
        public void Configure(EntityTypeBuilder<ElementPair> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.OwnerComponentPairId).IsRequired(true);
            builder.HasIndex(x => x.OwnerComponentPairId);
            // Either element id can be null, leaving a pair with one side missing.
            builder.Property<Guid?>(x => x.FirstElementId);
            builder.Property<Guid?>(x => x.SecondElementId);
        }
    }
}
