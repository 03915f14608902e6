/*
 * Maps ParameterFileMaster with an owned Versions collection kept in its own ParameterFileVersions
 * table. Each version row has its own Id key and must carry a Version, a DraftId and a Revision,
 * and it is saved and loaded through its master.
 */
using LorreVex.Setting.Domain.ParameterFileMasterAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class ParameterFileMasterEntityTypeConfiguration : IEntityTypeConfiguration<ParameterFileMaster>
{
    public void Configure(EntityTypeBuilder<ParameterFileMaster> builder)
    {
        builder.HasKey(x => x.Id);
        builder.OwnsMany(x => x.Versions, ownershipBuilder =>
        {
            ownershipBuilder.ToTable("ParameterFileVersions");
            ownershipBuilder.HasKey(x => x.Id);
            ownershipBuilder.Property(x => x.Version)
                .IsRequired();
            ownershipBuilder.Property(x => x.DraftId)
                .IsRequired();
            ownershipBuilder.Property(x => x.Revision)
                .IsRequired();
        });
    }
}
