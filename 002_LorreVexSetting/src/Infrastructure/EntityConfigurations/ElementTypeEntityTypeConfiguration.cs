/*
 * Maps ElementType and its owned Properties collection to two tables with EF Core. The key objects
 * TypeKey and PropertyKey are stored as strings through the small converters at the end of this
 * file. Property value types go through the shared EnumValueConverter. Properties rows are saved
 * and loaded with their element type, each under its own Id key.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class ElementTypeEntityTypeConfiguration : IEntityTypeConfiguration<ElementType>
    {
        public void Configure(EntityTypeBuilder<ElementType> builder)
        {
            builder.HasKey(x => x.Id);

            // The TypeKey is written as its Value string and rebuilt from that string on read; the
            // column is non-nullable.
            builder.Property(x => x.Key).HasConversion<TypeKeyValueConverter>().IsRequired();
            builder.Property(x => x.ResourceId);
            builder.Property(x => x.JamaEqv);
            builder.Property(x => x.Index).IsRequired();

            // Property rows go to a table named Properties and exist only as part of their owning
            // element type.
            builder.OwnsMany(x => x.Properties, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("Properties");
                ownershipBuilder.HasKey(nameof(Property.Id));
                ownershipBuilder.Property(x => x.Key).HasConversion<PropertyKeyValueConverter>().IsRequired();
                // ValueType and Index are required, while category, resource id, JamaEqv and
                // description may be null.
                ownershipBuilder.Property(x => x.ValueType).HasConversion<EnumValueConverter<ValueType>>()
                    .IsRequired();
                ownershipBuilder.Property(x => x.Category);
                ownershipBuilder.Property(x => x.ResourceId);
                ownershipBuilder.Property(x => x.JamaEqv);
                ownershipBuilder.Property(x => x.Description);
                ownershipBuilder.Property(x => x.Index).IsRequired();
            });
        }
    }

    /// <summary>
    /// Reading a row calls the TypeKey constructor with the stored string, so whatever that
    /// constructor checks applies to every value loaded.
    /// </summary>
    internal class TypeKeyValueConverter : ValueConverter<TypeKey, string>
    {
        public TypeKeyValueConverter()
            : base(x => x.Value, x => new TypeKey(x))
        {
        }
    }

    /// <summary>
    /// Works like TypeKeyValueConverter for PropertyKey, storing Value and rebuilding through the
    /// constructor on read.
    /// </summary>
    internal class PropertyKeyValueConverter : ValueConverter<PropertyKey, string>
    {
        public PropertyKeyValueConverter()
            : base(x => x.Value, x => new PropertyKey(x))
        {
        }
    }
}
