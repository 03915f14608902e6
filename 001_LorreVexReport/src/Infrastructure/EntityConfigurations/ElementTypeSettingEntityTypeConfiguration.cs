/*
 * Maps ElementTypeSetting rows, each pairing a required TypeKey with an IsEnabled flag under one
 * configurator file.
 */
using LorreVex.Report.Domain.ElementTypeSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ElementTypeSettingEntityTypeConfiguration : IEntityTypeConfiguration<ElementTypeSetting>
    {
        public void Configure(EntityTypeBuilder<ElementTypeSetting> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId).IsRequired(true);
            // Index for reading all settings of one configurator file; it is non-unique, so it
            // sets no limit on repeated TypeKey values.
            builder.HasIndex(x => x.ConfiguratorFileId);
            builder.Property<string>(x => x.TypeKey).IsRequired(true);
            builder.Property<bool>(x => x.IsEnabled);
        }
    }
}
