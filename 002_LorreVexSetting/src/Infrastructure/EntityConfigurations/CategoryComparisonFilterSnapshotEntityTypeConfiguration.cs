/*
 * Maps category comparison filter snapshots to database rows with EF Core. Each row is identified
 * by master, draft, revision and a key built from the snapshot's type key and category. The
 * snapshot object is stored as a single string column through its own Serialize and Deserialize
 * methods. The entity's public constructor derives that key from the snapshot, so callers supply
 * only the ids, the revision and the snapshot.
 */
using System;
using System.ComponentModel.DataAnnotations;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityAggregate;
using LorreVex.Setting.Domain.CustomizeUtilityMasterAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Share.Utils.ValueConverter;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations
{
    public class CategoryComparisonFilterSnapshotEntityTypeConfiguration :
        IEntityTypeConfiguration<CategoryComparisonFilterSnapshotEntity>
    {
        public void Configure(EntityTypeBuilder<CategoryComparisonFilterSnapshotEntity> builder)
        {
            // Within one master, draft and revision, two snapshots with the same type key and
            // category produce the same UniqueKey, so the second is rejected as a duplicate key.
            builder.HasKey(x => new
            {
                x.MasterId, x.DraftId, x.Revision, x.UniqueKey,
            });

            builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
        }

        /// <summary>
        /// Saving calls Serialize and loading calls Deserialize, so the two must round-trip or a
        /// reloaded snapshot will differ from the one saved.
        /// </summary>
        private class SnapshotConverter : ValueConverter<CategoryComparisonFilter.Snapshot, string>
        {
            public SnapshotConverter()
                : base(
                    v => v.Serialize(),
                    v => CategoryComparisonFilter.Snapshot.Deserialize(v))
            {
            }
        }
    }

    public class CategoryComparisonFilterSnapshotEntity
    {
        public Guid MasterId { get; private set; }
        public Guid DraftId { get; private set; }
        public int Revision { get; private set; }

        /// <summary>
        /// String of combination of ElementType and Category
        /// </summary>
        public string UniqueKey { get; private set; }

        public CategoryComparisonFilter.Snapshot Snapshot { get; set; }

        /// <summary>
        /// EF Core uses this parameterless constructor when it materializes rows from the database.
        /// </summary>
        private CategoryComparisonFilterSnapshotEntity()
        {
        }

        public CategoryComparisonFilterSnapshotEntity(
            Guid masterId, Guid draftId, int revision, CategoryComparisonFilter.Snapshot snapshot)
        {
            MasterId = masterId;
            DraftId = draftId;
            Revision = revision;
            // UniqueKey is set only here, so assigning Snapshot later through its public setter
            // leaves the key unchanged; a null snapshot throws before any key is built.
            UniqueKey = CategoryComparisonFilter.MakeUniqueKey(snapshot.TypeKey, snapshot.Category);
            Snapshot = snapshot;
        }
    }
}
