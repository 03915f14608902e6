/*
 * Persists property extraction settings as domain event records plus per-revision snapshots,
 * rather than adding the aggregate itself to the context. Add and Update turn the aggregate's
 * pending domain events into EventEntity rows through the event repository. They then store a
 * snapshot of the setting under the revision that follows the events' shared base revision. Update
 * overwrites a snapshot already stored for the same draft, element type, property and revision
 * instead of adding a second one. Lookups go through the helper, and UndoRedo only rewrites an
 * existing snapshot. Changes are staged on the SettingContext that is also exposed as UnitOfWork.
 */
using LorreVex.Setting.Domain;
using LorreVex.Setting.Domain.DomainEvent;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using LorreVex.Setting.Infrastructure.EntityConfigurations;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Infrastructure.Repositories;

/// <summary>
/// <see cref="PropertyExtractionSetting"/>のリポジトリ実装。
/// </summary>
public class PropertyExtractionSettingRepository : IPropertyExtractionSettingRepository
{
    /// <summary>
    /// ドメインのデータソース。
    /// </summary>
    private readonly SettingContext _context;

    /// <summary>
    /// リポジトリ操作補助インスタンス。
    /// </summary>
    private readonly IRepositoryHelper _helper;

    /// <summary>
    /// ドメインイベントリポジトリ。
    /// </summary>
    private readonly IEventRepository _eventRepository;

    /// <summary>
    /// リポジトリがもつ作業単位を取得する。
    /// </summary>
    public IUnitOfWork UnitOfWork => _context;

    /// <summary>
    /// <see cref="PropertyExtractionSettingRepository"/>の新しいインスタンスを初期化する。
    /// </summary>
    /// <param name="context"><see cref="SettingContext"/></param>
    /// <param name="helper"><see cref="IRepositoryHelper"/></param>
    /// <param name="eventRepository"><see cref="IEventRepository"/></param>
    public PropertyExtractionSettingRepository(SettingContext context, IRepositoryHelper helper, IEventRepository eventRepository)
    {
        _context = context ?? throw new ArgumentNullException(nameof(context));
        _helper = helper ?? throw new ArgumentNullException(nameof(helper));
        _eventRepository = eventRepository ?? throw new ArgumentNullException(nameof(eventRepository));
    }

    /// <summary>
    /// 指定された設定を追加する。
    /// </summary>
    /// <param name="setting">プロパティ抽出設定</param>
    /// <returns>追加された設定</returns>
    public PropertyExtractionSetting Add(PropertyExtractionSetting setting)
    {
        // Cast is lazy, so the Select, Any, First and Last calls below each re-enumerate
        // DomainEvents, and an event that does not implement IConfigurationDomainEvent throws
        // InvalidCastException when it is reached.
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        // Events are handed over before the revision check, so they have already been passed to
        // AddEvents when the NotSupportedException below is thrown; an empty sequence is passed
        // through as is.
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));
        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            // All events in one save must share a base revision, and only the first and last are
            // compared: base revisions 3 and 3 give snapshot revision 4, while 3 and 4 throw.
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // The snapshot is taken once, after all events have been applied, and recorded as
                // the next revision of that draft.
                _context.PropertyExtractionSettingSnapshots.Add(
                    new PropertyExtractionSettingSnapshotEntity(
                        lastEvent.MasterId,
                        lastEvent.DraftId,
                        lastEvent.BaseRevision + 1,
                        setting.MakeSnapshot()));
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }

        // Returns the same instance it was given, because only events and the snapshot are added
        // here.
        return setting;
    }

    /// <summary>
    /// 指定された識別子に対応する設定を見つける。
    /// </summary>
    /// <param name="draftId">下書きID</param>
    /// <param name="typeKey">要素定義キー</param>
    /// <param name="propertyKey">プロパティ名</param>
    /// <returns>プロパティ抽出設定</returns>
    public ValueTask<PropertyExtractionSetting?> Find(Guid draftId, string typeKey, string propertyKey)
    {
        return _helper.FindPropertyExtractionSetting(draftId, typeKey, propertyKey, null);
    }

    /// <summary>
    /// 指定されたインスタンスを更新する。
    /// </summary>
    /// <param name="setting">プロパティ抽出設定</param>
    public void Update(PropertyExtractionSetting setting)
    {
        var domainEvents = setting.DomainEvents.Cast<IConfigurationDomainEvent>();
        _eventRepository.AddEvents(domainEvents.Select(x => new EventEntity(x)));
        if (domainEvents.Any())
        {
            var firstEvent = domainEvents.First();
            var lastEvent = domainEvents.Last();
            if (firstEvent.BaseRevision == lastEvent.BaseRevision)
            {
                // Looks for an already stored snapshot of the next revision for this element type
                // and property, e.g. BaseRevision 5 matches Revision 6.
                var snapshot = _context.PropertyExtractionSettingSnapshots.FirstOrDefault(x =>
                    x.DraftId == lastEvent.DraftId &&
                    x.Revision == lastEvent.BaseRevision + 1 &&
                    x.ElementType == lastEvent.ElementType &&
                    x.Property == lastEvent.Property);
                // Without an existing row, this behaves like Add.
                if (snapshot == null)
                {
                    _context.PropertyExtractionSettingSnapshots.Add(
                        new PropertyExtractionSettingSnapshotEntity(
                            lastEvent.MasterId,
                            lastEvent.DraftId,
                            lastEvent.BaseRevision + 1,
                            setting.MakeSnapshot()));
                }
                else
                {
                    snapshot.Snapshot = setting.MakeSnapshot();
                    // Marking the entity Modified makes the overwritten snapshot part of the next
                    // save.
                    _context.Entry(snapshot).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
                }
            }
            else
            {
                throw new NotSupportedException("Saving multiple revisions is not supported.");
            }
        }
    }

    /// <summary>
    /// スナップショットを更新する。
    /// </summary>
    /// <param name="setting">プロパティ抽出設定</param>
    /// <param name="eventEntity">イベントエンティティ</param>
    /// <param name="revision">リビジョン番号</param>
    public void UndoRedo(PropertyExtractionSetting setting, EventEntity eventEntity, int revision)
    {
        // The revision argument is treated as a base revision, so the snapshot at revision + 1 is
        // rewritten with the setting's current state.
        var snapshot = _context.PropertyExtractionSettingSnapshots.FirstOrDefault(x =>
            x.DraftId == eventEntity.DraftId &&
            x.Revision == revision + 1 &&
            x.ElementType == eventEntity.ElementType &&
            x.Property == eventEntity.Property);
        // If no snapshot exists for that revision, nothing is written and no error is raised.
        if (snapshot != null)
        {
            snapshot.Snapshot = setting.MakeSnapshot();
            _context.Entry(snapshot).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
        }
    }
}
