/*
 * Maps element extraction setting snapshots to EF Core rows keyed by master, draft, revision and
 * element type. The element type column is taken from the snapshot's TypeKey in the constructor.
 * The snapshot is kept in one string column through its Serialize and Deserialize methods.
 */
using System;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class ElementExtractionSettingSnapshotEntityTypeConfiguration :
        IEntityTypeConfiguration<ElementExtractionSettingSnapshotEntity>
    {
        public void Configure(EntityTypeBuilder<ElementExtractionSettingSnapshotEntity> builder)
        {
            // Each revision holds at most one extraction setting snapshot per element type.
            builder.HasKey(x => new
            {
                x.MasterId, x.DraftId, x.Revision, x.ElementType,
            });

            builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
        }

        /// <summary>
        /// Saving stores the result of Serialize and loading rebuilds the snapshot with
        /// Deserialize, so the text format must round-trip.
        /// </summary>
        private class SnapshotConverter : ValueConverter<ElementExtractionSetting.Snapshot, string>
        {
            public SnapshotConverter()
                : base(
                    v => v.Serialize(),
                    v => ElementExtractionSetting.Snapshot.Deserialize(v))
            {
            }
        }
    }

    public class ElementExtractionSettingSnapshotEntity
    {
        public Guid MasterId { get; private set; }
        public Guid DraftId { get; private set; }
        public int Revision { get; private set; }
        public string ElementType { get; private set; }
        public ElementExtractionSetting.Snapshot Snapshot { get; set; }

        private ElementExtractionSettingSnapshotEntity()
        {
        }

        /// <summary>
        /// Only this constructor fills the key columns, and it reads TypeKey from the snapshot, so
        /// a null snapshot throws here.
        /// </summary>
        public ElementExtractionSettingSnapshotEntity(
            Guid masterId, Guid draftId, int revision, ElementExtractionSetting.Snapshot snapshot)
        {
            MasterId = masterId;
            DraftId = draftId;
            Revision = revision;
            // ElementType is copied once, so replacing Snapshot through its public setter does not
            // update this key column.
            ElementType = snapshot.TypeKey;
            Snapshot = snapshot;
        }
    }
}
