/*
 * Maps InstanceResult, which carries a required InstancePairId, and stores its PropertyResults as
 * an owned collection in the InstancePropertyResults table.
 */
using LorreVex.Report.Domain.Compare.InstanceResultAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class InstanceResultEntityTypeConfiguration : IEntityTypeConfiguration<InstanceResult>
    {
        public void Configure(EntityTypeBuilder<InstanceResult> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.InstancePairId).IsRequired();

            builder.OwnsMany(x => x.PropertyResults, prBuilder =>
            {
                prBuilder.ToTable("InstancePropertyResults");
                // The key of owner id plus Key allows each property key only once per instance
                // result.
                prBuilder.HasKey("InstanceResultId", nameof(InstancePropertyResult.Key));

                prBuilder.Property(x => x.Key).IsRequired();
                // The Result enum goes through the shared EnumValueConverter, which decides its
                // stored form, and the column is required.
                prBuilder.Property(x => x.Result).HasConversion<EnumValueConverter<Domain.Type.Result>>().IsRequired();
            });
        }
    }
}
