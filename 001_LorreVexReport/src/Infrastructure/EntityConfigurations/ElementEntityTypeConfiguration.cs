/*
 * Maps the Element entity. Its bounding box and reference plane are stored as text. Its owned
 * Properties collection is split into its own ElementProperties table. Elements are indexed by
 * OwnerComponentId for loading them per component.
 */
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ElementEntityTypeConfiguration : IEntityTypeConfiguration<Element>
    {
        public void Configure(EntityTypeBuilder<Element> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.OwnerComponentId).IsRequired(true);
            builder.HasIndex(x => x.OwnerComponentId);
            builder.Property<string>(x => x.Type).IsRequired(true);
            builder.Property<string>(x => x.Name);
            builder.Property<string>(x => x.EnfId).IsRequired(true);
            builder.Property<BoundingBox>(x => x.BoundingBox)
                .HasConversion(x => x.ToString(), x => BoundingBox.Parse(x));
            // Same text round trip as BoundingBox: ReferencePlane.Parse must read back what
            // ToString produced.
            builder.Property<ReferencePlane>(x => x.ReferencePlane)
                .HasConversion(x => x.ToString(), x => ReferencePlane.Parse(x));
            builder.OwnsMany(x => x.Properties, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("ElementProperties");
                // The composite key of the owner's ElementId and Key means each Key may appear
                // only once per element; two properties with the same Key on one element would
                // collide on save.
                ownershipBuilder.HasKey("ElementId", "Key");
                ownershipBuilder.Property<string>(x => x.Key);
                ownershipBuilder.Property<string>(x => x.ValueType);
                ownershipBuilder.Property<string>(x => x.Category);
                ownershipBuilder.Property<string>(x => x.Value);
                ownershipBuilder.Property<string>(x => x.DisplayValue);
            });
        }
    }
}
