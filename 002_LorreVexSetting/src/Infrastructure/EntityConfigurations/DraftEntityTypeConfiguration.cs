/*
 * Maps Draft to a table keyed by Id, storing its master id, base version, event sequence counters
 * and revision as plain columns.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class DraftEntityTypeConfiguration : IEntityTypeConfiguration<Draft>
    {
        public void Configure(EntityTypeBuilder<Draft> builder)
        {
            builder.HasKey(x => x.Id);
            builder.Property(x => x.MasterId);
            builder.Property(x => x.BaseVersion);
            builder.Property(x => x.EventSequence);
            builder.Property(x => x.CurrentSequence);
            // State is written and read through the shared EnumValueConverter instead of EF Core's
            // default enum mapping.
            builder.Property(x => x.State).HasConversion<EnumValueConverter<DraftState>>();
            builder.Property(x => x.Revision);
        }
    }
}
