/*
 * Maps EventEntity to a table keyed by draft id and sequence number, with master id, category,
 * type, element type, property, unique key and data as plain columns.
 */
using LorreVex.Setting.Domain.DomainEvent;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class EventEntityTypeConfiguration : IEntityTypeConfiguration<EventEntity>
    {
        public void Configure(EntityTypeBuilder<EventEntity> builder)
        {
            // A draft can hold only one event per sequence number, so writing a second event with
            // the same DraftId and Sequence fails.
            builder.HasKey(x => new
            {
                x.DraftId, x.Sequence
            });

            builder.Property(x => x.MasterId);
            builder.Property(x => x.Category);
            builder.Property(x => x.Type);
            builder.Property(x => x.ElementType);
            builder.Property(x => x.Property);
            builder.Property(x => x.UniqueKey);
            builder.Property(x => x.Data);
        }
    }
}
