/*
 * Maps InstancePair with its key, a required and indexed ConfiguratorFileId, and the two instance
 * ids as plain columns.
 */
using LorreVex.Report.Domain.Mapping.InstancePairAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class InstancePairEntityTypeConfiguration : IEntityTypeConfiguration<InstancePair>
    {
        public void Configure(EntityTypeBuilder<InstancePair> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property(x => x.ConfiguratorFileId).IsRequired();
            builder.HasIndex(x => x.ConfiguratorFileId);

            // With no IsRequired here, whether these columns accept null follows the property
            // types by EF convention.
            builder.Property(x => x.FirstInstanceId);
            builder.Property(x => x.SecondInstanceId);
        }
    }
}
