/*
 * Maps the Logic aggregate to its table with Entity Framework Core, storing enum properties
 * through EnumValueConverter and requiring Category and FunctionName. Its Parameters collection is
 * an owned type kept in a separate LogicParameters table, so each parameter row has its own Id key
 * and is saved and loaded through its owning Logic.
 */
using LorreVex.Share.Utils.ValueConverter;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Setting.Domain.LogicAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class LogicEntityTypeConfiguration : IEntityTypeConfiguration<Logic>
{
    public void Configure(EntityTypeBuilder<Logic> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.Category)
            .HasConversion<EnumValueConverter<LogicCategory>>()
            .IsRequired();
        // TargetType has no IsRequired, so whether its column accepts null follows from the
        // property's own type.
        builder.Property(x => x.TargetType)
            .HasConversion<EnumValueConverter<ValueType>>();
        builder.Property(x => x.IsDefault);
        builder.Property(x => x.IsInternal);
        builder.Property(x => x.DisplayName);
        builder.Property(x => x.FunctionName)
            .IsRequired();
        builder.Property(x => x.Description);
        builder.Property(x => x.IsUserDefined);
        builder.Property(x => x.UserDefinedFunctionBody);
        // Category leads this composite index, so it serves queries filtering on Category alone or
        // on Category with TargetType.
        builder.HasIndex(x => new { x.Category, x.TargetType });
        
        builder.OwnsMany(x => x.Parameters, ownershipBuilder =>
        {
            ownershipBuilder.ToTable("LogicParameters");
            ownershipBuilder.HasKey(x => x.Id);
            ownershipBuilder.Property(x => x.DisplayName);
            ownershipBuilder.Property(x => x.ParameterName);
            ownershipBuilder.Property(x => x.ParameterType)
                .HasConversion<EnumValueConverter<ParameterType>>()
                .IsRequired();
            ownershipBuilder.Property(x => x.ValueType)
                .HasConversion<EnumValueConverter<ValueType>>()
                .IsRequired();
            ownershipBuilder.Property(x => x.Order)
                .IsRequired();
            ownershipBuilder.Property(x => x.UserEditable);
            ownershipBuilder.Property(x => x.DefaultValue);
        });
    }
}
