/*
 * Maps ElementResult, indexed by ElementPairId, and stores its PropertyResults collection as owned
 * rows in a separate ElementPropertyResults table.
 */
using LorreVex.Report.Domain.Compare.ElementResultAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ElementResultEntityTypeConfiguration : IEntityTypeConfiguration<ElementResult>
    {
        public void Configure(EntityTypeBuilder<ElementResult> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId);
            builder.Property<Guid>(x => x.ElementPairId).IsRequired(true);
            builder.HasIndex(x => x.ElementPairId);
            builder.OwnsMany(x => x.PropertyResults, prBuilder =>
            {
                prBuilder.ToTable("ElementPropertyResults");
                // Rows are keyed by the owner's ElementResultId plus Key, so each Key occurs once
                // per result; a repeated Key in one collection clashes on save.
                prBuilder.HasKey("ElementResultId", "Key");
                prBuilder.Property<string>(x => x.Key).IsRequired(true);
                // Each per-property Result uses the same enum converter as the other result tables
                // and is required.
                prBuilder.Property<Domain.Type.Result>(x => x.Result)
                    .HasConversion<Share.Utils.ValueConverter.EnumValueConverter<Domain.Type.Result>>()
                    .IsRequired(true);
                prBuilder.Property<bool>(x => x.UsingEnf);
            });
        }
    }
}
