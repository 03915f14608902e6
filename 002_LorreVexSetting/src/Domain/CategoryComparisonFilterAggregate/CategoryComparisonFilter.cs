/*
 * Keeps, per draft, one type key and category pair with an on/off flag, and records each change as
 * a domain event carrying a Snapshot of those three values. CreateNew rejects a pair that the
 * domain service already reports for the draft, while CreateNewOnImport skips that check; both
 * build the entity inside draft.TryEdit. A stored filter is rebuilt with FromSnapshot and then
 * brought forward by PlayBackDomainEvent, which matches events by MakeUniqueKey.
 */
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.DomainService;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.Domain;
using MediatR;

namespace LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;

public class CategoryComparisonFilter : Entity, IAggregateRoot
{
    public Guid DraftId { get; private set; }
    public string TypeKey { get; private set; }
    public string Category { get; private set; }
    public bool IsEnabled { get; private set; }
    
    /// <summary>
    /// Event payload that carries the identity pair and the flag but no draft id, so callers supply
    /// the draft id when rebuilding.
    /// </summary>
    public class Snapshot : IDomainEventData
    {
        public string TypeKey { get; private set; }
        public string Category { get; private set; }
        public bool IsEnabled { get; private set; }

        private Snapshot() { }
        public Snapshot(CategoryComparisonFilter setting)
        {
            TypeKey     = setting.TypeKey;
            Category    = setting.Category;
            IsEnabled   = setting.IsEnabled;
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
    
    protected CategoryComparisonFilter()
    {
        
    }
    /// <summary>
    /// The Created event is added after all fields are set, so its snapshot holds the initial flag.
    /// </summary>
    protected CategoryComparisonFilter(Draft draft, string typeKey, string category, bool isEnabled)
    {
        DraftId     = draft.Id;
        TypeKey     = typeKey;
        Category    = category;
        IsEnabled   = isEnabled;

        AddDomainEvent(new CategoryComparisonFilterCreated(draft, this));
    }

    public static async Task<CategoryComparisonFilter> CreateNew(Draft draft, string typeKey, string category, bool isEnabled, ConfigurationDomainService service)
    {
        var isThere = await service.IsCategoryComparisonFilterExist(draft.Id, typeKey, category);
        if (isThere)
            throw new Exceptions.SettingDomainException("Category Comparison Filter is already exists");

        return draft.TryEdit(draft.Id, () => new CategoryComparisonFilter(draft, typeKey, category, isEnabled));
    }
    
    /// <summary>
    /// Used on import: there is no duplicate check against the service, so an existing pair is not
    /// rejected here.
    /// </summary>
    public static CategoryComparisonFilter CreateNewOnImport(Draft draft, string typeKey, string category, bool isEnabled)
    {
        return draft.TryEdit(draft.Id, () => new CategoryComparisonFilter(draft, typeKey, category, isEnabled));
    }

    public void Update(Draft draft, bool isEnabled)
    {
        // Setting the same value returns before TryEdit and raises no Updated event.
        if (IsEnabled == isEnabled)
            return;

        // The edit is routed through the filter's stored DraftId. The event is built after the
        // flag changes, so its snapshot carries the new value.
        draft.TryEdit(DraftId,
                      () =>
                      {
                          IsEnabled = isEnabled;
                          AddDomainEvent(new CategoryComparisonFilterUpdated(draft, this));
                      });
    }
    
    /// <summary>
    /// Sets the flag directly, outside TryEdit and without raising an event.
    /// </summary>
    public void UndoRedo(bool isEnabled)
    {
        IsEnabled = isEnabled;
    }
        
    #region Snapshot
    public Snapshot MakeSnapshot()
    {
        return new Snapshot(this);
    }

    /// <summary>
    /// Uses the protected parameterless constructor, so no Created event is added while rebuilding.
    /// </summary>
    public static CategoryComparisonFilter FromSnapshot(Guid draftId, Snapshot snapshot)
    {
        return new CategoryComparisonFilter()
        {
            DraftId   = draftId,
            TypeKey   = snapshot.TypeKey,
            Category  = snapshot.Category,
            IsEnabled = snapshot.IsEnabled
        };
    }

    public void PlayBackDomainEvent(Guid draftId, IEnumerable<IConfigurationDomainEvent> events)
    {
        // Only events of this category whose key matches this filter are applied; for example,
        // TypeKey "A" and Category "B" match the key "A:B". Created is skipped and each Updated
        // copies its flag, so the last matching Updated wins.
        foreach (var @event in events)
            if (@event.Category == DomainEvent.EventCategory.CategoryComparisonFilter)
                if (@event.UniqueKey == MakeUniqueKey(TypeKey, Category))
                {
                    if (@event is CategoryComparisonFilterCreated)
                        continue;
                    if (@event is CategoryComparisonFilterUpdated updated)
                        ApplySnapshot(updated.ConcreteData);
                }
        // DraftId is reassigned after replay, so the rebuilt filter belongs to the given draft.
        DraftId = draftId;
    }

    private void ApplySnapshot(Snapshot snapshot)
    {
        // Guards against applying another filter's snapshot; only IsEnabled is copied.
        if (snapshot.TypeKey != TypeKey || snapshot.Category != Category)
            throw new Exceptions.SettingDomainException($"Target missmatch TypeKey=({TypeKey} : {snapshot.TypeKey}), Category=({Category} : {snapshot.Category})");

        IsEnabled = snapshot.IsEnabled;
    }

    public static string MakeUniqueKey(string typeKey, string category)
    {
        return typeKey + ":" + category;
    }
    #endregion Snapshot
}
