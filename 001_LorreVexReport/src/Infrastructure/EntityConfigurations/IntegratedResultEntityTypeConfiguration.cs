/*
 * Maps IntegratedResult with a required, indexed ConfiguratorFileId, a required ResultType enum
 * stored through the shared EnumValueConverter, and ResultId as a plain column.
 */
using LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class IntegratedResultEntityTypeConfiguration : IEntityTypeConfiguration<IntegratedResult>
    {
        public void Configure(EntityTypeBuilder<IntegratedResult> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.ConfiguratorFileId).IsRequired();
            builder.HasIndex(x => x.ConfiguratorFileId);

            builder.Property(x => x.ResultType).HasConversion<EnumValueConverter<ResultType>>().IsRequired();
            // ResultId has no IsRequired, so whether it accepts null follows its property type by
            // EF convention.
            builder.Property(x => x.ResultId);
        }
    }
}
