/*
 * Maps ParameterFile entries, each a Section, Key and Value tied to a required DraftId. DraftId is
 * indexed so that the entries of one draft are found without a full table scan.
 */
using LorreVex.Setting.Domain.ParameterFileAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class ParameterFileEntityTypeConfiguration : IEntityTypeConfiguration<ParameterFile>
{
    public void Configure(EntityTypeBuilder<ParameterFile> builder)
    {
        builder.Property(x => x.Id);
        builder.Property(x => x.DraftId)
            .IsRequired();
        builder.HasIndex(x => x.DraftId);
        builder.Property(x => x.Section);
        builder.Property(x => x.Key);
        builder.Property(x => x.Value);
    }
}
