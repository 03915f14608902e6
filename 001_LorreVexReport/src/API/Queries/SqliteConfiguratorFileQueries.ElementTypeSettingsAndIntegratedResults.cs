/*
 * Reads the element type settings and the integrated results stored for one configurator file and
 * maps each row to a DTO. Both methods take the same path: wrap the optional caller connection in
 * DbConnectionWrapper, run a Dapper query filtered by the file id, then project the dynamic rows.
 */
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using Dapper;
using Microsoft.Data.Sqlite;
using LorreVex.Share.API.Queries;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        public async Task<IEnumerable<DTO.ElementTypeSetting>> GetElementTypeSettings(System.Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var conn = connectionMgr.Connection;
            // The Guid is sent as its upper-case text form. SQLite compares text case-sensitively
            // by default, so rows whose id is stored in lower case would not match.
            var query = await conn.QueryAsync(@"
                    SELECT
                      *
                    FROM
                      [ElementTypeSettings] elementTypeSetting
                    WHERE
                      elementTypeSetting.[ConfiguratorFileId] = @configuratorFileId
                    ",
                new
                {
                    configuratorFileId = configuratorFileId.ToString().ToUpper()
                }
            );

            // Select is lazy, so this mapping runs only when the caller enumerates the result.
            // IsEnabled is stored as an integer: 0 gives false, and any other value, such as 1 or
            // 2, gives true.
            return query.Select(x => new DTO.ElementTypeSetting
            {
                ElementType = x.TypeKey,
                IsEnabled = (bool)(x.IsEnabled != 0)
            });
        }

        public async Task<IEnumerable<DTO.IntegratedResult>> GetIntegratedResults(System.Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var conn = connectionMgr.Connection;
            var query = await conn.QueryAsync(@"
                    SELECT
                      *
                    FROM
                      [IntegratedResults] integratedResult
                    WHERE
                      integratedResult.[ConfiguratorFileId] = @configuratorFileId
                    ",
                new
                {
                    configuratorFileId = configuratorFileId.ToString().ToUpper()
                }
            );

            // Id and ResultId are copied as they are, while the raw ResultType column value goes
            // through GetResultType.
            return query.Select(x => new DTO.IntegratedResult
            {
                Id = x.Id,
                ResultType = GetResultType(x.ResultType),
                ResultId = x.ResultId
            });
        }
    }
}
