/*
 * Maps SimpleGroupingLogic with two levels of owned collections. Its Parameters go to
 * SimpleGroupingLogicParameters, and the MappingTarget entries of each parameter go to
 * SimpleGroupingLogicParameterTargets. Enum values, including each target's GroupingLogicType, are
 * stored through EnumValueConverter. Parameters and targets are saved and loaded through the
 * owning logic.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class
    SimpleGroupingLogicEntityTypeConfiguration : IEntityTypeConfiguration<SimpleGroupingLogic>
{
    public void Configure(EntityTypeBuilder<SimpleGroupingLogic> builder)
    {
        builder.HasKey(x => x.Id);
        builder.Property(x => x.TargetType)
            .HasConversion<EnumValueConverter<ValueType>>()
            .IsRequired();
        builder.Property(x => x.DisplayName);
        builder.Property(x => x.Description);
        // The four logic ids are plain required columns, and no relationship or navigation is
        // configured for them here.
        builder.Property(x => x.GroupingLogicId)
            .IsRequired();
        builder.Property(x => x.GroupingComparingLogicId)
            .IsRequired();
        builder.Property(x => x.SortLogicIdForFirstModel)
            .IsRequired();
        builder.Property(x => x.SortLogicIdForSecondModel)
            .IsRequired();

        builder.OwnsMany(x => x.Parameters, parameterOwnershipBuilder =>
        {
            parameterOwnershipBuilder.ToTable("SimpleGroupingLogicParameters");
            parameterOwnershipBuilder.HasKey(x => x.Id);
            parameterOwnershipBuilder.Property(x => x.DisplayName)
                .IsRequired();
            parameterOwnershipBuilder.Property(x => x.ValueType)
                .HasConversion<EnumValueConverter<ValueType>>()
                .IsRequired();
            parameterOwnershipBuilder.Property(x => x.DefaultValue)
                .IsRequired();
            parameterOwnershipBuilder.Property(x => x.DisplayOrder)
                .IsRequired();

            // This collection is nested inside the parameter mapping, so its rows belong to one
            // parameter.
            parameterOwnershipBuilder.OwnsMany(x => x.MappingTarget, mappingTargetOwnershipBuilder =>
            {
                mappingTargetOwnershipBuilder.ToTable("SimpleGroupingLogicParameterTargets");
                mappingTargetOwnershipBuilder.Property(x => x.TargetLogic)
                    .HasConversion<EnumValueConverter<GroupingLogicType>>()
                    .IsRequired();
                mappingTargetOwnershipBuilder.Property(x => x.ParameterName)
                    .IsRequired();
                // Targets have no Id, so the key is the foreign key to the owning parameter, named
                // SimpleGroupingLogicParameterId, plus TargetLogic and ParameterName. One
                // parameter can therefore map to a given parameter name of a given logic only
                // once.
                mappingTargetOwnershipBuilder.HasKey(nameof(SimpleGroupingLogicParameter) + "Id",
                    nameof(ParameterMappingTarget.TargetLogic),
                    nameof(ParameterMappingTarget.ParameterName));
            });
        });
    }
}
