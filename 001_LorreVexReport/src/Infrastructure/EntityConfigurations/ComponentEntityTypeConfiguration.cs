/*
 * Maps the Component entity to a single table, storing its Type enum and its bounding box in
 * converted column forms.
 */
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ComponentEntityTypeConfiguration : IEntityTypeConfiguration<Component>
    {
        public void Configure(EntityTypeBuilder<Component> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ModelId).IsRequired(true);
            // Non-unique index for fetching all components of one model by ModelId.
            builder.HasIndex(x => x.ModelId);
            builder.Property<ComponentType>(x => x.Type).HasConversion<EnumValueConverter<ComponentType>>().IsRequired(true);
            builder.Property<string>(x => x.Name);
            builder.Property<string>(x => x.EnfId).IsRequired(true);
            builder.Property<string>(x => x.GeometryType);
            // BoundingBox is stored as the text from ToString and rebuilt with BoundingBox.Parse,
            // so Parse must accept whatever ToString writes.
            builder.Property<BoundingBox>(x => x.BoundingBox)
                .HasConversion(x => x.ToString(), x => BoundingBox.Parse(x));
        }
    }
}
