/*
 * Loads every instance-pair summary stored for one configurator file from SQLite and returns them
 * as InstanceSummary objects. A single query joins each summary row to the Instances table twice,
 * once for each side of the pair, so both instances' details come back as flat, prefixed columns.
 * The rows are then mapped one by one, with child-ID columns passed through ParseChildInstanceIds
 * and the stored integer result turned into its enumeration name.
 */
using System.Data.Common;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;
using Dapper;
using LorreVex.Report.API.DTO;

namespace LorreVex.Report.API.Queries;

public partial class SqliteConfiguratorFileQueries
{
    /// <summary>
    /// The optional connection is handed to DbConnectionWrapper, so a caller can run this query on
    /// a connection it already holds; the wrapper is disposed when the method returns.
    /// </summary>
    public async Task<IEnumerable<InstanceSummary>> GetInstanceSummaries(Guid configuratorFileId,
        DbConnection? currentDbConnection = null)
    {
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;

        // Both joins are LEFT JOINs, so a summary still comes back if an instance ID has no
        // matching Instances row, with that side's columns null. The Guid is sent as its uppercase
        // hyphenated text, so it only matches IDs stored in that same form.
        var instanceSummaries = await conn.QueryAsync(@"
                    SELECT
                      instanceSummary.[ConfiguratorFileId] AS ConfiguratorFileId,
                      instanceSummary.[FirstInstanceId] AS FirstInstanceId,
                      instanceSummary.[SecondInstanceId] AS SecondInstanceId,
                      first.[EnfId] AS FirstInstanceEnfId,
                      second.[EnfId] AS SecondInstanceEnfId,
                      first.[ParentInstanceId] AS FirstParentInstanceId,
                      second.[ParentInstanceId] AS SecondParentInstanceId,
                      first.[ChildInstanceIds] AS FirstChildInstanceIds,
                      second.[ChildInstanceIds] AS SecondChildInstanceIds,
                      first.[OriginalComponentId] AS FirstOriginalComponentId,
                      second.[OriginalComponentId] AS SecondOriginalComponentId,
                      first.[GlobalBoundingBox] AS FirstGlobalBoundingBox,
                      second.[GlobalBoundingBox] AS SecondGlobalBoundingBox,
                      first.[GlobalInstanceMatrix] AS FirstGlobalInstanceMatrix,
                      second.[GlobalInstanceMatrix] AS SecondGlobalInstanceMatrix,
                      instanceSummary.[InstanceResultId],
                      instanceSummary.[Result] AS Result
                    FROM
                      [InstanceSummaries] instanceSummary
                      LEFT JOIN [Instances] first ON instanceSummary.[FirstInstanceId] = first.[Id]
                      LEFT JOIN [Instances] second ON instanceSummary.[SecondInstanceId] = second.[Id]
                    WHERE
                      instanceSummary.[ConfiguratorFileId] = @configuratorFileId",
            new {configuratorFileId = configuratorFileId.ToString().ToUpper()});

        // Select is deferred, so this mapping runs each time the caller enumerates the result. The
        // Result cast to int expects a non-null integer column; the returned text is the
        // enumeration's Name, not the stored number.
        return instanceSummaries.Select(x => new InstanceSummary
        {
            FirstInstanceId = x.FirstInstanceId,
            SecondInstanceId = x.SecondInstanceId,
            FirstInstanceEnfId = x.FirstInstanceEnfId,
            SecondInstanceEnfId = x.SecondInstanceEnfId,
            FirstParentInstanceId = x.FirstParentInstanceId,
            SecondParentInstanceId = x.SecondParentInstanceId,
            FirstChildInstanceIds = ParseChildInstanceIds(x.FirstChildInstanceIds),
            SecondChildInstanceIds = ParseChildInstanceIds(x.SecondChildInstanceIds),
            FirstOriginalComponentId = x.FirstOriginalComponentId,
            SecondOriginalComponentId = x.SecondOriginalComponentId,
            FirstGlobalBoundingBox = x.FirstGlobalBoundingBox,
            SecondGlobalBoundingBox = x.SecondGlobalBoundingBox,
            FirstGlobalInstanceMatrix = x.FirstGlobalInstanceMatrix,
            SecondGlobalInstanceMatrix = x.SecondGlobalInstanceMatrix,
            InstanceResultId = x.InstanceResultId,
            Result = Enumeration.FromValue<Domain.Type.Result>((int)x.Result).Name
        });
    }
}
