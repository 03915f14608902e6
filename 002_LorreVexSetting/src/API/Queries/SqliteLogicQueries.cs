/*
 * Reads logic definitions and their parameters from SQLite through Dapper and turns the flat
 * joined rows into Logic objects, each holding its own parameter list. Each query joins a logic
 * table to its parameter table, and Dapper splits every row into a logic part and a parameter
 * part. The loop then starts a new Logic whenever the logic Id changes and adds the row's
 * parameter to the Logic most recently added. GetCompareLogics reuses GetLogics for the "Compare"
 * category and copies the results into CompareLogic objects.
 */
using System.Data.Common;
using LorreVex.Setting.API.DTO;
using LorreVex.Share.API.Queries;
using Dapper;

namespace LorreVex.Setting.API.Queries;

public class SqliteLogicQueries : ILogicQueries
{
    private string _connectionString = string.Empty;

    /// <summary>
    /// A null, empty or whitespace-only connection string throws ArgumentException here, so an
    /// instance never holds a blank value.
    /// </summary>
    public SqliteLogicQueries(string constr)
    {
        if (string.IsNullOrWhiteSpace(constr)) throw new ArgumentException("constr is null or white space", nameof(constr));
        _connectionString = constr;
    }

    public async Task<IEnumerable<Logic>> GetLogics(string category, DbConnection currentDbConnection = null)
    {
        // The wrapper is disposed when the using block ends, after the rows have been read and
        // turned into Logic objects.
        using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
        {
            var dbConnection = connectionMgr.Connection;

            // The category arrives as a display name such as "Compare" and is turned into the
            // integer Id that the Category column stores.
            var categoryId = Share.Domain.Enumeration.FromDisplayName<Domain.LogicAggregate.LogicCategory>(category).Id;
            // Sorting by logic Id and then by parameter Order keeps all rows of one logic next to
            // each other, with its parameters in order. The grouping loop below depends on this,
            // because it only compares each row with the last Logic it added.
            var logicLookup = await dbConnection.QueryMultipleAsync(@"
                    SELECT
                        *
                    FROM
                        [Logics] logic
                        LEFT JOIN [LogicParameters] parameter ON logic.[Id] = parameter.[LogicId]
                    WHERE
                        logic.[Category] = @categoryId AND logic.[isInternal] = 0
                    ORDER BY logic.[Id], parameter.[Order]",
                new
                {
                    categoryId = categoryId
                });

            // splitOn divides each joined row at an id column, so the logic columns and the
            // parameter columns come back as two separate dynamic objects.
            var joinedLogicObjectQueryResult = logicLookup.Read(
                (dynamic logic, dynamic parameter) => new { logic, parameter },
                splitOn: "id");

            //全く結果が無い場合備回避
            if ((joinedLogicObjectQueryResult == null) || (!joinedLogicObjectQueryResult.Any())) return new List<Logic>();

            //Transform
            var logics = new List<Logic>();
            // For example, the rows (A, p1), (A, p2) and (B, no parameter) give Logic A with two
            // parameters and Logic B with an empty list.
            foreach (var joinedLogicObject in joinedLogicObjectQueryResult)
            {
                // Ids are stored as text, and Guid.Parse throws FormatException if a value is not
                // a valid GUID.
                var id = Guid.Parse(joinedLogicObject.logic.Id);

                //同一のオブジェクトが無ければ追加
                //LogicObjectの最後の値がjoinedLogicObject.Object.Idと同一だったら追加しない
                //LogicObjectが0個の場合はAny() が効いて先のイベントは実行されないので問題なし
                if (!logics.Any() || (logics.Last().Id != id))
                    logics.Add(new Logic()
                    {
                        Id = id,
                        Category = Share.Domain.Enumeration.FromValue<Domain.LogicAggregate.LogicCategory>((int)joinedLogicObject.logic.Category).Name,
                        TargetType = Share.Domain.Enumeration.FromValue<Domain.ElementTypeAggregate.ValueType>((int)joinedLogicObject.logic.TargetType).Name,
                        FunctionName = joinedLogicObject.logic.FunctionName,
                        DisplayName = joinedLogicObject.logic.DisplayName,
                        Description = joinedLogicObject.logic.Description,
                        IsDefault = Convert.ToBoolean(joinedLogicObject.logic.IsDefault),
                        Parameters = new List<LogicParameter>()
                    });

                // Only rows with a parameter part add a parameter. UserEditable is true only when
                // the stored value is exactly 1, so a value of 0 or 2 gives false.
                if (joinedLogicObject.parameter != null)
                    logics.Last().Parameters.Add(new LogicParameter()
                    {

                        ParameterName = joinedLogicObject.parameter.ParameterName,
                        DisplayName = joinedLogicObject.parameter.DisplayName,
                        ParameterType = Share.Domain.Enumeration.FromValue<Domain.LogicAggregate.ParameterType>((int)joinedLogicObject.parameter.ParameterType).Name,
                        ValueType = Share.Domain.Enumeration.FromValue<Domain.ElementTypeAggregate.ValueType>((int)joinedLogicObject.parameter.ValueType).Name,
                        DefaultValue = joinedLogicObject.parameter.DefaultValue,
                        UserEditable = (joinedLogicObject.parameter.UserEditable == 1) ? true : false
                    });
            }

            return logics;
        }
    }

    public async Task<IEnumerable<CompareLogic>> GetCompareLogics(DbConnection currentDbConnection = null)
    {
        // The category name must match the display name of a LogicCategory, because GetLogics
        // looks it up that way.
        var compareLogics = await GetLogics("Compare", currentDbConnection);

        // Category is not copied, and the Parameters lists are shared with the Logic objects
        // instead of being copied. The projection runs each time the result is enumerated.
        return compareLogics.Select(x => new CompareLogic()
        {
            Id = x.Id,
            TargetType = x.TargetType,
            IsDefault = x.IsDefault,
            DisplayName = x.DisplayName,
            FunctionName = x.FunctionName,
            Description = x.Description,
            Parameters = x.Parameters,
        });
    }

    public async Task<IEnumerable<Logic>> GetSimpleGroupingLogics(DbConnection currentDbConnection = null)
    {
        using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
        {
            var dbConnection = connectionMgr.Connection;

            // This query has no category filter and no ORDER BY, so rows come back in whatever
            // order SQLite returns them.
            var logicLookup = await dbConnection.QueryMultipleAsync(@"
                    SELECT
                        *
                    FROM
                        [SimpleGroupingLogics] logic
                        LEFT JOIN [SimpleGroupingLogicParameters] parameter ON logic.[Id] = parameter.[SimpleGroupingLogicId]");

            var joinedLogicObjectQueryResult = logicLookup.Read(
                (dynamic logic, dynamic parameter) => new { logic, parameter },
                splitOn: "id");

            //全く結果が無い場合備回避
            if ((joinedLogicObjectQueryResult == null) || (!joinedLogicObjectQueryResult.Any())) return new List<Logic>();

            //Transform
            var logics = new List<Logic>();
            // Rows are merged only with the Logic directly before them. If two rows with the same
            // Id are not next to each other, they produce two separate Logic entries.
            foreach (var joinedLogicObject in joinedLogicObjectQueryResult)
            {
                // FunctionName is filled from DisplayName, IsDefault is always false, and Category
                // is left unset for these logics.
                var id = Guid.Parse(joinedLogicObject.logic.Id);

                //同一のオブジェクトが無ければ追加
                //LogicObjectの最後の値がjoinedLogicObject.Object.Idと同一だったら追加しない
                //LogicObjectが0個の場合はAny() が効いて先のイベントは実行されないので問題なし
                if (!logics.Any() || (logics.Last().Id != id))
                    logics.Add(new Logic()
                    {
                        Id = id,
                        TargetType = Share.Domain.Enumeration.FromValue<Domain.ElementTypeAggregate.ValueType>((int)joinedLogicObject.logic.TargetType).Name,
                        FunctionName = joinedLogicObject.logic.DisplayName,
                        DisplayName = joinedLogicObject.logic.DisplayName,
                        Description = joinedLogicObject.logic.Description,
                        IsDefault = false,
                        Parameters = new List<LogicParameter>()
                    });

                // Each parameter takes its DisplayName as its ParameterName, its ParameterType is
                // always FixedValue, and UserEditable keeps its default value.
                if (joinedLogicObject.parameter != null)
                    logics.Last().Parameters.Add(new LogicParameter()
                    {
                        ParameterName = joinedLogicObject.parameter.DisplayName,
                        DisplayName = joinedLogicObject.parameter.DisplayName,
                        ParameterType = Domain.LogicAggregate.ParameterType.FixedValue.Name,
                        ValueType = Share.Domain.Enumeration.FromValue<Domain.ElementTypeAggregate.ValueType>((int)joinedLogicObject.parameter.ValueType).Name,
                        DefaultValue = joinedLogicObject.parameter.DefaultValue
                    });
            }

            return logics;
        }
    }
}
