/*
 * Maps ComponentResult to a table keyed by Id, with a required ConfiguratorFileId and a
 * ComponentPairId column.
 */
using LorreVex.Report.Domain.Compare.ComponentResultAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ComponentResultEntityTypeConfiguration : IEntityTypeConfiguration<ComponentResult>
    {
        public void Configure(EntityTypeBuilder<ComponentResult> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.ConfiguratorFileId).IsRequired(true);
            // Index on ConfiguratorFileId supports loading every result of one file;
            // ComponentPairId gets no index here.
            builder.HasIndex(x => x.ConfiguratorFileId);
            builder.Property<Guid>(x => x.ComponentPairId);
        }
    }
}
