/*
 * Maps CustomizeUtility to a table keyed by Id, with DraftId as a column and FileBody stored as a
 * required value.
 */
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class CustomizeUtilityEntityTypeConfiguration : IEntityTypeConfiguration<CustomizeUtility>
    {
        public void Configure(EntityTypeBuilder<CustomizeUtility> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property(x => x.DraftId);
            // IsRequired makes the column non-nullable, so saving a utility with a null FileBody
            // fails at the database.
            builder.Property(x => x.FileBody).IsRequired();
        }
    }
}
