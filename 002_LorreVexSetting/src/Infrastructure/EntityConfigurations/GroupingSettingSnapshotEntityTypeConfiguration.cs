/*
 * Maps grouping setting snapshots to EF Core rows keyed by master, draft, revision, element type
 * and property. Element type and property come from the snapshot's TypeKey and PropertyKey when
 * the entity is built. The snapshot is stored in one string column through its Serialize and
 * Deserialize methods.
 */
using System;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class GroupingSettingSnapshotEntityTypeConfiguration :
        IEntityTypeConfiguration<GroupingSettingSnapshotEntity>
    {
        public void Configure(EntityTypeBuilder<GroupingSettingSnapshotEntity> builder)
        {
            // Each revision holds at most one grouping snapshot per element type and property
            // pair, so a second one with the same keys is rejected.
            builder.HasKey(x => new
            {
                x.MasterId,
                x.DraftId,
                x.Revision,
                x.ElementType,
                x.Property,
            });

            builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
        }

        /// <summary>
        /// Saving writes Serialize output and loading calls Deserialize on it, so any change to the
        /// text format must still read rows written before it.
        /// </summary>
        private class SnapshotConverter : ValueConverter<GroupingSetting.Snapshot, string>
        {
            public SnapshotConverter()
                : base(
                    v => v.Serialize(),
                    v => GroupingSetting.Snapshot.Deserialize(v))
            {
            }
        }
    }

    public class GroupingSettingSnapshotEntity
    {
        public Guid MasterId { get; private set; }
        public Guid DraftId { get; private set; }
        public int Revision { get; private set; }
        public string ElementType { get; private set; }
        public string Property { get; private set; }
        public GroupingSetting.Snapshot Snapshot { get; set; }

        private GroupingSettingSnapshotEntity()
        {
        }

        /// <summary>
        /// The key columns come from the arguments and the snapshot at construction only, and a
        /// null snapshot throws when its TypeKey is read.
        /// </summary>
        public GroupingSettingSnapshotEntity(
            Guid masterId, Guid draftId, int revision, GroupingSetting.Snapshot snapshot)
        {
            MasterId = masterId;
            DraftId = draftId;
            Revision = revision;
            // These copies stay as they are if Snapshot is later replaced through its public
            // setter.
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
            Snapshot = snapshot;
        }
    }
}
