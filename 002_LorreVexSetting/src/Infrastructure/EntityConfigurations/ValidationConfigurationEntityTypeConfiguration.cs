/*
 * Maps ValidationConfiguration, requiring the validation setting id and both model extraction
 * setting ids. Name, Comment, the CAD ids and CustomizeUtilityId carry no IsRequired, so their
 * nullability follows from their property types.
 */
using LorreVex.Setting.Domain.ValidationConfigurationAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class ValidationConfigurationEntityTypeConfiguration : IEntityTypeConfiguration<ValidationConfiguration>
{
    public void Configure(EntityTypeBuilder<ValidationConfiguration> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Name);
        builder.Property(x => x.Comment);
        builder.Property(x => x.FirstModelCadId);
        builder.Property(x => x.SecondModelCadId);
        builder.Property(x => x.ValidationSettingId)
            .IsRequired();
        builder.Property(x => x.FirstModelExtractionSettingId)
            .IsRequired();
        builder.Property(x => x.SecondModelExtractionSettingId)
            .IsRequired();
        builder.Property(x => x.CustomizeUtilityId);
        // _created is mapped by name rather than through a public property, so EF Core binds it to
        // a field of that name or keeps it as a shadow property. It is stored in the Created
        // column.
        builder.Property<DateTime>("_created").HasColumnName("Created").HasConversion<DateTime>();
    }
}
