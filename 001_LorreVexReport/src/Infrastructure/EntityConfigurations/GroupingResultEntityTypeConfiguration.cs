/*
 * Maps GroupingResult with a required, indexed ConfiguratorFileId and required ElementType and
 * PropertyKey, and stores its CandidatePairs as an owned collection in a separate table.
 */
using LorreVex.Report.Domain.Mapping.GroupingResultAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Report.Infrastructure.EntityConfigurations
{
    public class GroupingResultEntityTypeConfiguration : IEntityTypeConfiguration<GroupingResult>
    {
        public void Configure(EntityTypeBuilder<GroupingResult> builder)
        {
            builder.HasKey(x => x.Id);

            builder.Property(x => x.ConfiguratorFileId).IsRequired();
            builder.HasIndex(x => x.ConfiguratorFileId);

            builder.Property(x => x.ElementType).IsRequired();
            builder.Property(x => x.PropertyKey).IsRequired();

            builder.OwnsMany(x => x.CandidatePairs, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("GroupingResultCandidatePairs");
                // The composite key of owner id, FirstId and SecondId allows a given pair only
                // once per grouping result, so a repeated pair in the collection cannot be tracked
                // or saved.
                ownershipBuilder.HasKey("GroupingResultId", nameof(GroupingResultCandidatePair.FirstId), nameof(GroupingResultCandidatePair.SecondId));

                ownershipBuilder.Property(x => x.FirstId);
                ownershipBuilder.Property(x => x.SecondId);
            });
        }
    }
}
