/*
 * Maps element type setting snapshots to EF Core rows keyed by master, draft, revision and element
 * type. The constructor copies the element type from the snapshot's TypeKey. The snapshot is
 * stored as one string column via its Serialize and Deserialize methods.
 */
using System;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class ElementTypeSettingSnapshotEntityTypeConfiguration :
        IEntityTypeConfiguration<ElementTypeSettingSnapshotEntity>
    {
        public void Configure(EntityTypeBuilder<ElementTypeSettingSnapshotEntity> builder)
        {
            // Each revision holds at most one element type setting snapshot per element type.
            builder.HasKey(x => new
            {
                x.MasterId, x.DraftId, x.Revision, x.ElementType,
            });

            builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
        }

        /// <summary>
        /// The column holds the text from Serialize, and loading it relies on Deserialize accepting
        /// that same text.
        /// </summary>
        private class SnapshotConverter : ValueConverter<ElementTypeSetting.Snapshot, string>
        {
            public SnapshotConverter()
                : base(
                    v => v.Serialize(),
                    v => ElementTypeSetting.Snapshot.Deserialize(v))
            {
            }
        }
    }

    public class ElementTypeSettingSnapshotEntity
    {
        public Guid MasterId { get; private set; }
        public Guid DraftId { get; private set; }
        public int Revision { get; private set; }
        public string ElementType { get; private set; }
        public ElementTypeSetting.Snapshot Snapshot { get; set; }

        private ElementTypeSettingSnapshotEntity()
        {
        }

        /// <summary>
        /// The key columns are set only here from the arguments and snapshot.TypeKey, so later
        /// changes to Snapshot leave ElementType unchanged.
        /// </summary>
        public ElementTypeSettingSnapshotEntity(
            Guid masterId, Guid draftId, int revision, ElementTypeSetting.Snapshot snapshot)
        {
            MasterId = masterId;
            DraftId = draftId;
            Revision = revision;
            ElementType = snapshot.TypeKey;
            Snapshot = snapshot;
        }
    }
}
