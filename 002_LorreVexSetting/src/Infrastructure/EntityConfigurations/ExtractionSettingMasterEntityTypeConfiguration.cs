/*
 * Maps ExtractionSettingMaster keyed by Id and keeps its Versions collection as owned rows in a
 * separate table. Each version row needs a version, draft id and revision, and is saved and loaded
 * with its master.
 */
using LorreVex.Setting.Domain.ExtractionSettingMasterAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class ExtractionSettingMasterEntityTypeConfiguration : IEntityTypeConfiguration<ExtractionSettingMaster>
    {
        public void Configure(EntityTypeBuilder<ExtractionSettingMaster> builder)
        {
            builder.HasKey(x => x.Id);
            // Owned version rows have no existence apart from their master, so EF Core adds and
            // deletes them along with it.
            builder.OwnsMany(x => x.Versions, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("ExtractionSettingVersions");
                ownershipBuilder.HasKey(nameof(ExtractionSettingVersion.Id));
                ownershipBuilder.Property(x => x.Version).IsRequired();
                ownershipBuilder.Property(x => x.DraftId).IsRequired();
                ownershipBuilder.Property(x => x.Revision).IsRequired();
            });
        }
    }
}
