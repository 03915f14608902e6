/*
 * Maps ComponentPair, a row under one configurator file that holds up to two component ids and a
 * comparison Result stored through the enum converter.
 */
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ComponentPairEntityTypeConfiguration : IEntityTypeConfiguration<ComponentPair>
    {
        public void Configure(EntityTypeBuilder<ComponentPair> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId).IsRequired(true);
            // Non-unique index for loading every pair of one configurator file.
            builder.HasIndex(x => x.ConfiguratorFileId);
            // Both component ids are nullable, so a stored pair can carry only one side, or
            // neither.
            builder.Property<Guid?>(x => x.FirstComponentId);
            builder.Property<Guid?>(x => x.SecondComponentId);
            builder.Property<Result>(x => x.Result).HasConversion<EnumValueConverter<Result>>();
        }
    }
}
