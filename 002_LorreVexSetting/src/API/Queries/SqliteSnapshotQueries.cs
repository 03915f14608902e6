/*
 * Reads stored setting snapshots through Dapper and turns each row's Snapshot column into the
 * matching domain snapshot type. Every method takes the same path: wrap the caller's optional
 * connection, ask SnapshotQuery for SQL shaped by the setting kind and by which filters apply, run
 * it with draft id, revision and key parameters, then deserialize. Find methods return the first
 * matching row or null. Search methods return every row as a list, which is empty when nothing
 * matches. GetComparingSettings builds on the comparing search and projects each result into a
 * DTO.
 */
using System.Data.Common;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using LorreVex.Setting.Infrastructure.Queries;
using LorreVex.Share.API.Queries;
using Dapper;

namespace LorreVex.Setting.API.Queries;

/// <summary>
/// Each query method keeps its connection wrapper inside its own call, so the only state shared
/// between calls is the string fixed at construction.
/// </summary>
public class SqliteSnapshotQueries : ISnapshotQueries
{
    /// <summary>
    /// Assigned only by the constructor after its blank check, so once an instance exists this is
    /// never null, empty or whitespace; the empty initializer is always overwritten.
    /// </summary>
    private readonly string _connectionString = string.Empty;

    public SqliteSnapshotQueries(string constr)
    {
        // A null, empty or whitespace-only argument throws ArgumentException carrying the text
        // "constr" as its message, and no instance is created.
        if (string.IsNullOrWhiteSpace(constr)) throw new ArgumentException(nameof(constr));

        _connectionString = constr;
    }

    /// <summary>
    /// Looks up one comparing setting for a draft, element type and property; whether revision is
    /// null is passed to the query builder, which decides from that flag whether the SQL includes a
    /// revision condition.
    /// </summary>
    public async Task<ComparingSetting.Snapshot?> FindComparingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection? currentDbConnection = null)
    {
        // The using declaration disposes the wrapper when the method returns, after the awaited
        // query, so whatever it holds lasts only for this call; every method below repeats this
        // pattern.
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        // The property-setting builder picks the SQL by target kind, here Comparing, and by the
        // revision flag; the Grouping, Mapping and Extraction finders below differ only in the
        // target they pass.
        var sql = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Comparing, (revision is not null));

        // Guid.ToString() yields the lowercase hyphenated form, so ToUpper sends for example
        // 0F8FAD5B-D9CB-469F-A165-70867728950E; stored ids in another case would not equal it
        // under a plain text comparison. A null revision is sent as 0, so the parameter object
        // always has the same members.
        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
            propertyKey = property,
        });

        // Non-generic QueryAsync yields dynamic rows, so Snapshot is read by name at run time. If
        // several rows match, only the first in the query's order is used; no rows gives null.
        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return ComparingSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Element-level lookup keyed by draft, revision and element type only, which is why the
    /// parameter object below carries no propertyKey.
    /// </summary>
    public async Task<ElementExtractionSetting.Snapshot?> FindElementExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeFindElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Extraction, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return ElementExtractionSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Same shape as the element extraction lookup, but the result is deserialized as an element
    /// type setting snapshot.
    /// </summary>
    public async Task<ElementTypeSetting.Snapshot?> FindElementTypeSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        // Element type settings are read with the Validation target of the element-setting
        // builder, not a target named after the type; changing the target would query a different
        // kind of setting.
        var sql = SnapshotQuery.MakeFindElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Validation, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return ElementTypeSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Finds one grouping setting for a draft, element type and property, returning the first row's
    /// snapshot or null.
    /// </summary>
    public async Task<GroupingSetting.Snapshot?> FindGroupingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Grouping, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
            propertyKey = property,
        });

        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return GroupingSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Finds one mapping setting for a draft, element type and property, returning the first row's
    /// snapshot or null.
    /// </summary>
    public async Task<MappingSetting.Snapshot?> FindMappingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Mapping, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
            propertyKey = property,
        });

        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return MappingSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Finds one property extraction setting for a draft, element type and property, returning the
    /// first row's snapshot or null.
    /// </summary>
    public async Task<PropertyExtractionSetting.Snapshot?> FindPropertyExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeFindPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Extraction, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
            propertyKey = property,
        });

        if ((snapshotSource is not null) && (snapshotSource.Any()))
        {
            return PropertyExtractionSetting.Snapshot.Deserialize(snapshotSource.First().Snapshot);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Returns every comparing setting of a draft, optionally narrowed to one element type;
    /// property is not a filter here.
    /// </summary>
    public async Task<IEnumerable<ComparingSetting.Snapshot>> SearchComparingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        // The third flag is true only when elementType has non-whitespace text. For "" or "  " it
        // is false, so the builder is told not to filter by type, although typeKey is still sent
        // as a parameter.
        var sql = SnapshotQuery.MakeSearchPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Comparing, (revision is not null), !string.IsNullOrWhiteSpace(elementType));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        // Rows are deserialized in the order the query returns them; a query with no rows gives an
        // empty list, never null.
        var result = new List<ComparingSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(ComparingSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Element extraction search takes no element type, so its SQL depends only on the target and
    /// the revision flag.
    /// </summary>
    public async Task<IEnumerable<ElementExtractionSetting.Snapshot>> SearchElementExtractionSettingSnapshot(Guid draftId, int? revision, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Extraction, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
        });

        // One snapshot per returned row; an empty result gives an empty list.
        var result = new List<ElementExtractionSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(ElementExtractionSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Uses the Validation target like FindElementTypeSettingSnapshot, so both read from the same
    /// kind of stored setting.
    /// </summary>
    public async Task<IEnumerable<ElementTypeSetting.Snapshot>> SearchElementTypeSettingSnapshot(Guid draftId, int? revision, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchElementSettingSnapshotQueryString(SnapshotQuery.TargetElementSetting.Validation, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
        });

        var result = new List<ElementTypeSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(ElementTypeSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Same flow as the comparing search, with the Grouping target and grouping snapshots as
    /// results.
    /// </summary>
    public async Task<IEnumerable<GroupingSetting.Snapshot>> SearchGroupingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Grouping, (revision is not null), !string.IsNullOrWhiteSpace(elementType));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        var result = new List<GroupingSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(GroupingSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Same flow as the comparing search, with the Mapping target and mapping snapshots as results.
    /// </summary>
    public async Task<IEnumerable<MappingSetting.Snapshot>> SearchMappingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Mapping, (revision is not null), !string.IsNullOrWhiteSpace(elementType));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        var result = new List<MappingSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(MappingSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Same flow as the comparing search, with the property Extraction target and property
    /// extraction snapshots as results.
    /// </summary>
    public async Task<IEnumerable<PropertyExtractionSetting.Snapshot>> SearchPropertyExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchPropertySettingSnapshotQueryString(SnapshotQuery.TargetPropertySetting.Extraction, (revision is not null), !string.IsNullOrWhiteSpace(elementType));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
            typeKey = elementType,
        });

        var result = new List<PropertyExtractionSetting.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(PropertyExtractionSetting.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    /// <summary>
    /// Category comparison filters are neither element nor property settings, so their SQL comes
    /// from the unique-key builder and only draft id and revision are passed.
    /// </summary>
    public async Task<IEnumerable<CategoryComparisonFilter.Snapshot>> SearchCategoryComparisonFilterSnapshot(Guid draftId, int? revision, DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

        var dbConnection = connectionMgr.Connection;

        var sql = SnapshotQuery.MakeSearchUniqueKeySnapshotQueryString(SnapshotQuery.TargetUniqueKeySetting.CategoryComparisonFilter, (revision is not null));

        var snapshotSource = await dbConnection.QueryAsync(sql, new
        {
            draftId = draftId.ToString().ToUpper(),
            revision = (revision ?? 0),
        });

        var result = new List<CategoryComparisonFilter.Snapshot>();

        foreach (var item in snapshotSource)
        {
            result.Add(CategoryComparisonFilter.Snapshot.Deserialize(item.Snapshot));
        }

        return result;
    }

    #region API

    /// <summary>
    /// Passes an empty element type, so the type flag given to the builder is false and the search
    /// is not narrowed to any element type.
    /// </summary>
    public async Task<IEnumerable<DTO.ComparingSetting>> GetComparingSettings(Guid draftId, int? revision, DbConnection? currentDbConnection = null)
    {
        var settings = await SearchComparingSettingSnapshot(draftId, revision, "", currentDbConnection);

        // Select is lazy, so a new DTO is built from each deserialized snapshot every time the
        // result is enumerated. This happens after the search's wrapper has been disposed, which
        // works because the snapshots were already read into a list.
        return settings.Select(x => new DTO.ComparingSetting(x));
    }
    #endregion
}
