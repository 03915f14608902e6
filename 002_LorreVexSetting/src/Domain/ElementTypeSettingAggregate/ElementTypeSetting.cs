/*
 * Holds one element type's execution setting inside a draft and records its changes as domain
 * events. CreateNew first asks the domain service whether the draft already has a setting for the
 * type key; CreateNewOnImport skips that check. Both build the setting through draft.TryEdit, and
 * the constructor raises a created event. Update raises an updated event carrying a snapshot.
 * PlayBackDomainEvent replays those snapshots onto a setting rebuilt with FromSnapshot, while
 * UndoRedo sets the execution type directly, without TryEdit or an event.
 */
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.ElementTypeSettingAggregate;

public class ElementTypeSetting : Entity, IAggregateRoot
{
    public Guid DraftId { get; private set; }
    public string TypeKey { get; private set; }
    public ExecutionType ExecutionType { get; private set; }

    protected ElementTypeSetting()
    {
    }

    protected ElementTypeSetting(Draft draft, string typeKey, ExecutionType executionType)
    {
        DraftId = draft.Id;
        TypeKey = typeKey;
        ExecutionType = executionType;
        
        // The event snapshots TypeKey and ExecutionType, so it must stay after they are assigned.
        AddDomainEvent(new ElementTypeSettingCreated(draft, this));
    }

    public static async Task<ElementTypeSetting> CreateNew(Draft draft, string typeKey, ExecutionType executionType, ConfigurationDomainService service)
    {
        if (await service.IsElementTypeSettingExist(draft.Id, typeKey))
        {
            throw new SettingDomainException("ElementType setting is already exists.");
        }
        
        return draft.TryEdit(draft.Id, () => new ElementTypeSetting(draft, typeKey, executionType));
    }
    
    public static ElementTypeSetting CreateNewOnImport(Draft draft, string typeKey, ExecutionType executionType)
    {
        return draft.TryEdit(draft.Id, () => new ElementTypeSetting(draft, typeKey, executionType));
    }

    public void Update(Draft draft, ExecutionType executionType)
    {
        // An unchanged value returns early, so neither TryEdit nor an updated event happens.
        if (ExecutionType == executionType)
        {
            return;
        }
        
        // The edit is checked against the setting's own DraftId, not the passed draft's Id.
        draft.TryEdit(DraftId, () =>
        {
            // ドメインモデルの状態を更新する
            ExecutionType = executionType;
        
            // ドメインイベントを発行する
            AddDomainEvent(new ElementTypeSettingUpdated(draft, this));
        });
    }

    public void UndoRedo(ExecutionType executionType)
    {
        ExecutionType = executionType;
    }
    
    public Snapshot MakeSnapshot()
    {
        return new Snapshot(this);
    }

    public static ElementTypeSetting FromSnapshot(Guid draftId, Snapshot snapshot)
    {
        // Goes through the protected constructor, so no created event is raised; TypeKey comes
        // from the snapshot and DraftId from the caller.
        return new ElementTypeSetting
        {
            DraftId = draftId,
            TypeKey = snapshot.TypeKey,
            ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType)
        };
    }

    /// <summary>
    /// Skips events of other categories or other type keys. Created events change nothing, and each
    /// matching updated event overwrites ExecutionType in sequence order, so the last one wins.
    /// DraftId is reassigned after the loop.
    /// </summary>
    public void PlayBackDomainEvent(Guid draftId, IEnumerable<IConfigurationDomainEvent> events)
    {
        foreach (var ev in events)
        {
            if (ev.Category != EventCategory.ElementTypeSetting)
            {
                continue;
            }
                
            if (ev.ElementType != TypeKey)
            {
                continue;
            }

            switch (ev)
            {
                case ElementTypeSettingCreated:
                    break;
                    
                case ElementTypeSettingUpdated updated:
                    ApplySnapshot(updated.ConcreteData);
                    break;
            }
        }
            
        DraftId = draftId;
    }

    private void ApplySnapshot(Snapshot snapshot)
    {
        if (snapshot.TypeKey != TypeKey)
        {
            throw new SettingDomainException($"Target missmatch ElementType=({TypeKey} : {snapshot.TypeKey})");
        }

        ExecutionType = Enumeration.FromValue<ExecutionType>(snapshot.ExecutionType);
    }

    public class Snapshot : IDomainEventData
    {
        public string TypeKey { get; private set; }
        public int ExecutionType { get; private set; }

        private Snapshot() { }

        public Snapshot(ElementTypeSetting setting)
        {
            TypeKey = setting.TypeKey;
            // Stores the Enumeration id, which FromSnapshot and ApplySnapshot map back with
            // Enumeration.FromValue.
            ExecutionType = setting.ExecutionType.Id;
        }

        public string Serialize()
        {
            return Jil.JSON.Serialize(this);
        }

        public static Snapshot Deserialize(string json)
        {
            return Jil.JSON.Deserialize<Snapshot>(json);
        }
    }
}
