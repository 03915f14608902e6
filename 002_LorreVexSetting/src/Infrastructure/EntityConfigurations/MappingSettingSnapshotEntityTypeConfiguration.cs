/*
 * Stores MappingSetting.Snapshot values in Entity Framework Core, one snapshot per row, serialized
 * to a string column by a private converter on save and deserialized on load. The row class copies
 * the snapshot's TypeKey and PropertyKey into ElementType and Property so that they join MasterId,
 * DraftId and Revision in the composite key.
 */
using LorreVex.Setting.Domain.MappingSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class MappingSettingSnapshotEntityTypeConfiguration : IEntityTypeConfiguration<MappingSettingSnapshotEntity>
{
    public void Configure(EntityTypeBuilder<MappingSettingSnapshotEntity> builder)
    {
        // Rows sharing master, draft and revision must differ in element type or property.
        builder.HasKey(x => new
            { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
        builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
    }

    private class SnapshotConverter : ValueConverter<MappingSetting.Snapshot, string>
    {
        public SnapshotConverter() : base(
            v => v.Serialize(),
            v => MappingSetting.Snapshot.Deserialize(v))
        {
        }
    }
}

public class MappingSettingSnapshotEntity
{
    public Guid MasterId { get; private set; }
    public Guid DraftId { get; private set; }
    public int Revision { get; private set; }
    public string? ElementType { get; private set; }
    public string? Property { get; private set; }

    public MappingSetting.Snapshot Snapshot { get; set; } = null!;

    /// <summary>
    /// Used by EF Core when it builds entities from rows; the values then go in through the private
    /// setters.
    /// </summary>
    private MappingSettingSnapshotEntity()
    {
    }

    public MappingSettingSnapshotEntity(Guid masterId, Guid draftId, int revision, MappingSetting.Snapshot snapshot)
    {
        MasterId = masterId;
        DraftId = draftId;
        Revision = revision;
        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
        Snapshot = snapshot;
    }
}
