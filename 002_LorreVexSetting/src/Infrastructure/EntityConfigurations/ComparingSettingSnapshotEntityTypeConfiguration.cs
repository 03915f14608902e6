/*
 * Maps comparing setting snapshots to EF Core rows keyed by master, draft, revision, element type
 * and property. The element type and property columns are copied from the snapshot's TypeKey and
 * PropertyKey when the entity is built. The snapshot itself is stored as one string column through
 * its Serialize and Deserialize methods.
 */
using System;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class ComparingSettingSnapshotEntityTypeConfiguration :
        IEntityTypeConfiguration<ComparingSettingSnapshotEntity>
    {
        public void Configure(EntityTypeBuilder<ComparingSettingSnapshotEntity> builder)
        {
            // Each revision holds at most one snapshot per element type and property pair.
            builder.HasKey(x => new
            {
                x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property,
            });

            builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
        }

        /// <summary>
        /// The stored string is whatever Serialize produces, and reading it back depends on
        /// Deserialize accepting that same text.
        /// </summary>
        private class SnapshotConverter : ValueConverter<ComparingSetting.Snapshot, string>
        {
            public SnapshotConverter()
                : base(
                    v => v.Serialize(),
                    v => ComparingSetting.Snapshot.Deserialize(v))
            {
            }
        }
    }

    public class ComparingSettingSnapshotEntity
    {
        public Guid MasterId { get; private set; }
        public Guid DraftId { get; private set; }
        public int Revision { get; private set; }
        public string ElementType { get; private set; }
        public string Property { get; private set; }
        public ComparingSetting.Snapshot Snapshot { get; set; }

        private ComparingSettingSnapshotEntity()
        {
        }

        public ComparingSettingSnapshotEntity(
            Guid masterId, Guid draftId, int revision, ComparingSetting.Snapshot snapshot)
        {
            MasterId = masterId;
            DraftId = draftId;
            Revision = revision;
            // ElementType and Property are copied once here, so they keep their values if Snapshot
            // is later replaced through its setter.
            ElementType = snapshot.TypeKey;
            Property = snapshot.PropertyKey;
            Snapshot = snapshot;
        }
    }
}
