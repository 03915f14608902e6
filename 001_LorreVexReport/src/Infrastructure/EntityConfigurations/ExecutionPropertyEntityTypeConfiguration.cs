/*
 * Maps ExecutionProperty as a key and value string pair attached to a configurator file, with the
 * Key column required.
 */
using LorreVex.Report.Domain.Information.ExecutionPropertyAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ExecutionPropertyEntityTypeConfiguration : IEntityTypeConfiguration<ExecutionProperty>
    {
        public void Configure(EntityTypeBuilder<ExecutionProperty> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId).IsRequired(true);
            // Non-unique index supporting lookup of every property recorded for one configurator
            // file.
            builder.HasIndex(x => x.ConfiguratorFileId);
            builder.Property<string>(x => x.Key).IsRequired(true);
            builder.Property<string>(x => x.Value);
        }
    }
}
