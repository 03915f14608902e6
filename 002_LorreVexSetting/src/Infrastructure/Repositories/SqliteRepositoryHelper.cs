/*
 * Reads one stored setting snapshot per call from the database through Dapper and rebuilds a
 * domain setting object from it. All seven Find methods follow the same path. Each wraps an
 * optional caller connection in DbConnectionWrapper and gets a SQL string from SnapshotQuery for
 * its setting kind. It runs that SQL with the draft ID and keys as named parameters, deserializes
 * the Snapshot column of the first row with the matching Snapshot.Deserialize, and passes the
 * result to FromSnapshot together with the draft ID. The methods keep no state between calls, and
 * a query that returns no rows gives null rather than an exception.
 */
using System.Data.Common;
using Dapper;
using LorreVex.Setting.Infrastructure.Repositories;
using LorreVex.Share.API.Queries;
using LorreVex.Setting.Infrastructure.Queries;
using cs = LorreVex.Setting.Domain.ComparingSettingAggregate.ComparingSetting;
using ee = LorreVex.Setting.Domain.ElementExtractionSettingAggregate.ElementExtractionSetting;
using et = LorreVex.Setting.Domain.ElementTypeSettingAggregate.ElementTypeSetting;
using gs = LorreVex.Setting.Domain.GroupingSettingAggregate.GroupingSetting;
using ms = LorreVex.Setting.Domain.MappingSettingAggregate.MappingSetting;
using pe = LorreVex.Setting.Domain.PropertyExtractionSettingAggregate.PropertyExtractionSetting;
using cf = LorreVex.Setting.Domain.CategoryComparisonFilterAggregate.CategoryComparisonFilter;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using Newtonsoft.Json;

namespace LorreVex.Setting.Infrastructure.Repositories;

/// <summary>
/// 検査タイプ設定 repository クラスです。
/// </summary>
public class SqliteRepositoryHelper : IRepositoryHelper
{
    /// <summary>
    /// 接続文字列。
    /// </summary>
    string _connectionString = string.Empty;

    /// <summary>
    /// 初期化を行うインスタンスです。
    /// </summary>
    /// <param name="constr">接続文字列</param>
    public SqliteRepositoryHelper(string constr)
    {
        // Null, empty and whitespace-only strings such as "  " are rejected here, so a bad value
        // fails at construction rather than later.
        if (string.IsNullOrWhiteSpace(constr))
        {
            // The text "constr" is passed as the exception's message argument.
            throw new ArgumentException(nameof(constr));
        }

        // The value is set once and stays fixed for the life of the instance.
        this._connectionString = constr;
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く比較設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、比較設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="propertyKey">プロパティキー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<cs?> FindComparingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection? currentDbConnection = null)
    {
        // The caller's connection, or null, is handed to the wrapper so that nested calls can
        // share one connection. How a supplied connection and a null one are each treated is
        // decided inside DbConnectionWrapper. The using declaration disposes the wrapper when the
        // method returns, also when it throws.
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The Comparing target selects the property-level query, which expects the parameters
        // draftId, typeKey and propertyKey. The anonymous object below must use exactly these
        // names because Dapper binds parameters by name.
        var queryStr = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Comparing);

        // Guid.ToString() gives lowercase hyphenated hex, and ToUpper turns a fragment like "ab12"
        // into "AB12" before binding. With no type argument, Dapper returns dynamic rows, so the
        // later Snapshot member is resolved at run time and not checked by the compiler.
        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey,
                propertyKey = propertyKey
            }
        );

        // An empty result means nothing is stored for this draft and key combination, and the
        // caller gets null instead of an exception.
        if (results == null || results.Any() == false)
        {
            return null;
        }

        // Only the first row is used. If the query yields several rows, the rest are ignored, so
        // the row order produced by the query decides which snapshot is rebuilt.
        var snapshot = cs.Snapshot.Deserialize(results.First().Snapshot);
        // The draft ID is passed alongside the snapshot, binding the rebuilt setting to the draft
        // that was asked for.
        return cs.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く要素抽出設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、要素抽出設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<ee?> FindElementExtractionSetting(Guid draftId, string typeKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The element-level query takes only draftId and typeKey, so no propertyKey is sent. This
        // Extraction target belongs to the element enum and is distinct from the property-level
        // Extraction used by FindPropertyExtractionSetting.
        var queryStr = SnapshotQuery.MakeFindElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Extraction);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey
            }
        );

        // As in the other Find methods, a missing element setting for this draft and type gives
        // null.
        if (results == null || results.Any() == false)
        {
            return null;
        }

        // The row's Snapshot column must hold text that the element extraction Snapshot type can
        // deserialize.
        var snapshot = ee.Snapshot.Deserialize(results.First().Snapshot);
        return ee.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く種別設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、種別設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<et?> FindElementTypeSetting(Guid draftId, string typeKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The element type setting is read through the Validation target of the element-level
        // query, with the same two parameters as the method above.
        var queryStr = SnapshotQuery.MakeFindElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Validation);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey
            }
        );

        if (results == null || results.Any() == false)
        {
            return null;
        }

        // Deserialization uses the element type setting's own Snapshot type, so the stored text
        // must match that shape.
        var snapshot = et.Snapshot.Deserialize(results.First().Snapshot);
        return et.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く分類設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、分類設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="propertyKey">プロパティキー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<gs?> FindGroupingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The Grouping target uses the property-level query, with the same three parameters as
        // FindComparingSetting.
        var queryStr = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Grouping);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey,
                propertyKey = propertyKey
            }
        );

        if (results == null || results.Any() == false)
        {
            return null;
        }

        // The grouping Snapshot type parses the text, and FromSnapshot attaches the requested
        // draft ID.
        var snapshot = gs.Snapshot.Deserialize(results.First().Snapshot);
        return gs.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く照合設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、照合設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="propertyKey">プロパティキー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<ms?> FindMappingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The Mapping target uses the same property-level query builder and parameter names as the
        // comparing and grouping lookups.
        var queryStr = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Mapping);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey,
                propertyKey = propertyKey
            }
        );

        if (results == null || results.Any() == false)
        {
            return null;
        }

        // The first row's Snapshot column is parsed as a mapping setting snapshot.
        var snapshot = ms.Snapshot.Deserialize(results.First().Snapshot);
        return ms.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と比較種別キー、比較プロパティキーの 3 つに紐付く属性抽出設定を取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、属性抽出設定を取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="typeKey">種別キー</param>
    /// <param name="propertyKey">プロパティキー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<pe?> FindPropertyExtractionSetting(Guid draftId, string typeKey, string propertyKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // Property extraction uses the property-level Extraction target. It needs propertyKey,
        // unlike the element-level extraction lookup.
        var queryStr = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Extraction);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                typeKey = typeKey,
                propertyKey = propertyKey
            }
        );

        if (results == null || results.Any() == false)
        {
            return null;
        }

        // The first row's snapshot text is rebuilt as a property extraction setting for this
        // draft.
        var snapshot = pe.Snapshot.Deserialize(results.First().Snapshot);
        return pe.FromSnapshot(draftId, snapshot);
    }

    /// <summary>
    /// ドラフト ID と内部ユニークキーに紐付くカテゴリ比較フィルターを取得する関数です。
    /// </summary>
    /// <remarks>
    /// ドラフトがバンドルしているバージョンを取得し、カテゴリ比較フィルターを取得します。
    /// </remarks>
    /// <param name="draftId">ドラフト ID</param>
    /// <param name="uniqueKey">内部ユニークキー</param>
    /// <param name="currentDbConnection">ネスト対応用の現存の DB 接続。（新規作成にしておきたい場合、null 指定可で）</param>
    /// <returns>検査タイプ設定</returns>
    public async ValueTask<cf?> FindCategoryComparisonFilter(Guid draftId, string uniqueKey, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // The unique-key query is keyed by draftId and uniqueKey in place of type and property
        // keys, so the anonymous object below must supply uniqueKey by that name.
        var queryStr = SnapshotQuery.MakeFindUniqueKeySnapshotQueryString(SnapshotQuery.TargetUniqueKeySetting.CategoryComparisonFilter);

        var results = await conn.QueryAsync(
            queryStr,
            new
            {
                draftId = draftId.ToString().ToUpper(),
                uniqueKey = uniqueKey
            }
        );

        // An unknown unique key for this draft yields null.
        if (results == null || results.Any() == false)
        {
            return null;
        }

        // The first row's Snapshot column is parsed with the category comparison filter's Snapshot
        // type, and FromSnapshot binds the result to the requested draft.
        var snapshot = cf.Snapshot.Deserialize(results.First().Snapshot);
        return cf.FromSnapshot(draftId, snapshot);
    }
}
