/*
 * Holds the logic setting that extracts one property of one element type within a draft, and
 * records its creation and each update as domain events. New instances come from CreateNew, which
 * first asks the domain service whether the same draft, type key and property key already exist,
 * or from CreateNewOnImport, which skips that check. Both build the instance through
 * draft.TryEdit. State is saved and restored through the nested Snapshot, which Jil serializes as
 * JSON. An instance restored with FromSnapshot can be brought forward by PlayBackDomainEvent,
 * which reapplies the snapshot carried by each matching update event.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;

public class PropertyExtractionSetting : Entity, IAggregateRoot
{
    /// <summary>
    /// Created by the constructor or FromSnapshot, then changed in place by Update and
    /// ApplySnapshot.
    /// </summary>
    private LogicSetting _logicSetting;

    public Guid DraftId { get; private set; }

    public string TypeKey { get; private set; }

    public string PropertyKey { get; private set; }

    /// <summary>
    /// Used by FromSnapshot's object initializer; it sets no fields, so _logicSetting stays null
    /// until the initializer assigns it.
    /// </summary>
    protected PropertyExtractionSetting()
    {
    }

    protected PropertyExtractionSetting(
        Draft draft,
        string typeKey,
        ElementTypeAggregate.Property property,
        ILogicSettingData logicData)
    {
        DraftId = draft.Id;
        TypeKey = typeKey;
        PropertyKey = property.Key.Value;

        // The logic is bound to the draft with the ExtractProperty category and the property's
        // value type, and must exist before logicData.Apply can fill it.
        _logicSetting = new LogicSetting(draft.Id, LogicCategory.ExtractProperty, property.ValueType);
        logicData.Apply(draft, _logicSetting);

        // Raised last so the event sees the fully built instance, including the applied logic
        // data.
        AddDomainEvent(new PropertyExtractionSettingCreated(draft, this));
    }

    public static async Task<PropertyExtractionSetting> CreateNew(
        Draft draft,
        string typeKey,
        ElementTypeAggregate.Property property,
        ILogicSettingData logicData,
        ConfigurationDomainService service)
    {
        // An existing setting counts as a duplicate only when the draft id, type key and property
        // key value all match.
        var exist = await service.IsPropertyExtractionSettingExist(draft.Id, typeKey, property.Key.Value);

        if (exist)
        {
            throw new SettingDomainException($"Property extraction setting is already exists");
        }

        return draft.TryEdit(
            draft.Id,
            () => new PropertyExtractionSetting(draft, typeKey, property, logicData));

    }

    /// <summary>
    /// Builds the same way as CreateNew but makes no existence check against the domain service.
    /// </summary>
    public static PropertyExtractionSetting CreateNewOnImport(
        Draft draft,
        string typeKey,
        ElementTypeAggregate.Property property,
        ILogicSettingData logicData)
    {
        return draft.TryEdit(
            draft.Id, 
            () => new PropertyExtractionSetting(draft, typeKey, property, logicData));
    }

    public void Update(Draft draft, ILogicSettingData logicData)
    {
        // The stored DraftId is passed to TryEdit, not draft.Id, so the edit is judged against the
        // draft this setting was created in.
        draft.TryEdit(DraftId, () => 
        {
            logicData.Apply(draft, _logicSetting);

            AddDomainEvent(new PropertyExtractionSettingUpdated(draft, this));
        });
    }

    public class Snapshot : IDomainEventData
    {
        public string TypeKey { get; private set; }

        public string PropertyKey { get; private set; }

        public LogicSettingSnapshot Logic { get; set; }

        private Snapshot()
        {
        }

        public Snapshot(PropertyExtractionSetting setting)
        {
            TypeKey = setting.TypeKey;
            PropertyKey = setting.PropertyKey;
            Logic = setting._logicSetting.MakeSnapshot();
        }

        public string Serialize() => Jil.JSON.Serialize(this);

        public static Snapshot Deserialize(string json) => Jil.JSON.Deserialize<Snapshot>(json);
    }

    public Snapshot MakeSnapshot()
    {
        return new Snapshot(this);
    }

    /// <summary>
    /// The snapshot holds no draft id, so the caller supplies it, and the restored logic setting is
    /// bound to that same id.
    /// </summary>
    public static PropertyExtractionSetting FromSnapshot(Guid draftId, Snapshot snapshot)
    {
        return new PropertyExtractionSetting
        {
            DraftId = draftId,
            TypeKey = snapshot.TypeKey,
            PropertyKey = snapshot.PropertyKey,
            _logicSetting = LogicSetting.FromSnapshot(draftId, snapshot.Logic),
        };
    }

    /// <summary>
    /// Events are applied in enumeration order, so the last matching update wins; events of another
    /// category, type key or property key are skipped, and a Created event changes nothing because
    /// the state already exists. DraftId is set only after the loop.
    /// </summary>
    public void PlayBackDomainEvent(Guid draftId, IEnumerable<IConfigurationDomainEvent> events)
    {
        foreach (var e in events)
        {
            if (e.Category != EventCategory.PropertyExtractionSetting)
            {
                continue;
            }
            if (e.ElementType != TypeKey || e.Property != PropertyKey)
            {
                continue;
            }

            switch (e)
            {
                case PropertyExtractionSettingCreated:
                    break;
                case PropertyExtractionSettingUpdated u:
                    ApplySnapshot(u.ConcreteData);
                    break;
            }
        }

        DraftId = draftId;
    }

    private void ApplySnapshot(Snapshot snapshot)
    {
        // Guards against applying another setting's snapshot, even if an event's keys matched but
        // its payload did not.
        if (snapshot.TypeKey != TypeKey || snapshot.PropertyKey != PropertyKey)
        {
            throw new SettingDomainException($"Target missmatch ElementType=({TypeKey} : {snapshot.TypeKey}), Property=({PropertyKey} : {snapshot.PropertyKey}) ");
        }

        _logicSetting.ApplySnapshot(snapshot.Logic);
    }
}
