/*
 * Stores PropertyExtractionSetting.Snapshot values one per row, converting each to a string on
 * save and back on load. The row class lifts the snapshot's TypeKey and PropertyKey into
 * ElementType and Property, which complete the composite key with MasterId, DraftId and Revision.
 */
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;

namespace LorreVex.Setting.Infrastructure.EntityConfigurations;

public class PropertyExtractionSettingSnapshotEntityTypeConfiguration :
    IEntityTypeConfiguration<PropertyExtractionSettingSnapshotEntity>
{
    public void Configure(EntityTypeBuilder<PropertyExtractionSettingSnapshotEntity> builder)
    {
        // Storing a second snapshot with the same five key values fails as a duplicate key.
        builder.HasKey(x => new
            { x.MasterId, x.DraftId, x.Revision, x.ElementType, x.Property });
        builder.Property(x => x.Snapshot).HasConversion<SnapshotConverter>();
    }

    private class SnapshotConverter : ValueConverter<PropertyExtractionSetting.Snapshot, string>
    {
        public SnapshotConverter() : base(
            v => v.Serialize(),
            v => PropertyExtractionSetting.Snapshot.Deserialize(v))
        {
        }
    }
}

public class PropertyExtractionSettingSnapshotEntity
{
    public Guid MasterId { get; private set; }
    public Guid DraftId { get; private set; }
    public int Revision { get; private set; }
    public string? ElementType { get; private set; }
    public string? Property { get; private set; }

    public PropertyExtractionSetting.Snapshot Snapshot { get; set; } = null!;

    /// <summary>
    /// Used by EF Core when it materializes rows.
    /// </summary>
    private PropertyExtractionSettingSnapshotEntity()
    {
    }

    /// <summary>
    /// Example: a snapshot whose TypeKey is "Wall" and PropertyKey is "Height" yields ElementType
    /// "Wall" and Property "Height", so the key cannot drift from the stored snapshot.
    /// </summary>
    public PropertyExtractionSettingSnapshotEntity(Guid masterId, Guid draftId, int revision, PropertyExtractionSetting.Snapshot snapshot)
    {
        MasterId = masterId;
        DraftId = draftId;
        Revision = revision;
        ElementType = snapshot.TypeKey;
        Property = snapshot.PropertyKey;
        Snapshot = snapshot;
    }
}
