/*
 * Maps ConfiguratorFile to one table keyed by Id, holding two required model ids, FirstModelId and
 * SecondModelId; other configurations in this folder index their rows by ConfiguratorFileId.
 */
using LorreVex.Report.Domain.ConfiguratorFileAggregate;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class ConfiguratorFileEntityTypeConfiguration : IEntityTypeConfiguration<ConfiguratorFile>
    {
        public void Configure(EntityTypeBuilder<ConfiguratorFile> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property<Guid>(x => x.FirstModelId).IsRequired(true);
            builder.Property<Guid>(x => x.SecondModelId).IsRequired(true);
        }
    }
}
