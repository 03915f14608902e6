/*
 * Maps ValidationSettingMaster for Entity Framework Core, with its scalar values as columns and
 * its versions as owned entities in a separate ValidationSettingVersions table with their own key.
 */
using LorreVex.Setting.Domain.ValidationSettingMasterAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class ValidationSettingMasterEntityTypeConfiguration : IEntityTypeConfiguration<ValidationSettingMaster>
{
    public void Configure(EntityTypeBuilder<ValidationSettingMaster> builder)
    {
        builder.HasKey(x => x.Id);

        builder.Property(x => x.AsfalisVersion);

        builder.Property(x => x.FirstModelCadId);

        builder.Property(x => x.SecondModelCadId);

        builder.Property(x => x.Name);

        builder.Property(x => x.Comment);

        builder.OwnsMany(x => x.Versions, ownershipBuilder =>
        {
            ownershipBuilder.ToTable("ValidationSettingVersions");
            ownershipBuilder.HasKey(x => x.Id);
            // Version, draft id and revision are required columns for every stored version row.
            ownershipBuilder.Property(x => x.Version).IsRequired();
            ownershipBuilder.Property(x => x.DraftId).IsRequired();
            ownershipBuilder.Property(x => x.Revision).IsRequired();
        });
    }
}
