/*
 * Maps CustomizeUtilityMaster keyed by Id and stores its Versions collection as owned rows in a
 * separate table. Those version rows are loaded and saved together with their master, and each
 * must carry a version, draft id and revision.
 */
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class CustomizeUtilityMasterEntityTypeConfiguration : IEntityTypeConfiguration<CustomizeUtilityMaster>
    {
        public void Configure(EntityTypeBuilder<CustomizeUtilityMaster> builder)
        {
            builder.HasKey(x => x.Id);
            // Owned entries exist only as part of their master, so EF Core adds and removes these
            // rows along with it.
            builder.OwnsMany(x => x.Versions, ownershipBuilder =>
            {
                ownershipBuilder.ToTable("CustomizeUtilityVersions");
                // Using nameof keeps the key name in step with the Id member if that member is
                // renamed.
                ownershipBuilder.HasKey(nameof(CustomizeUtilityVersion.Id));
                ownershipBuilder.Property(x => x.Version).IsRequired();
                ownershipBuilder.Property(x => x.DraftId).IsRequired();
                ownershipBuilder.Property(x => x.Revision).IsRequired();
            });
        }
    }
}
