/*
 * Compares the properties of two elements by key and returns one result for each key found on
 * either element, holding the value and display value from each side. A helper also turns
 * space-separated text into a list of ids.
 */
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using Dapper;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Queries
{
	public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
	{
		/// <summary>
		/// Null or empty input gives an empty list rather than a list holding one empty string.
		/// Other input is split on each single space.
		/// </summary>
		private static List<string> ParseChildInstanceIds(string data)
		{
			if (data == null || data.Length == 0) return new List<string>();
			return data.Split(" ").ToList<string>();
		}

		public async Task<IEnumerable<MappingResult>> GetElementMappingResults(System.Guid configuratorFileId, System.Guid firstElementId, System.Guid secondElementId, DbConnection currentDbConnection = null)
		{
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;
                // A full outer join is built from two LEFT JOINs. The first keeps every key of the
                // first element, and the second adds only keys the first element lacks. For keys
                // A,B on the first element and B,C on the second, the rows are A with no second
                // value, B with both values, and C with no first value.
                var expandPropertiesCommand = $@"
                    WITH property1 AS (
                        SELECT Key, Value, DisplayValue
                        FROM [Elements] e1 JOIN [ElementProperties] p1 ON e1.[Id] = p1.[ElementId]
                        WHERE e1.[Id] = @firstElementId
                    ), property2 AS (
                        SELECT Key, Value, DisplayValue
                        FROM [Elements] e2 JOIN [ElementProperties] p2 ON e2.[Id] = p2.[ElementId]
                        WHERE e2.[Id] = @secondElementId
                    )
                    SELECT
                      property1.[Key] AS PropertyKey,
                      property1.[Value] AS FirstValue,
                      property1.[DisplayValue] AS FirstDisplayValue,
                      property2.[Value] AS SecondValue,
                      property2.[DisplayValue] AS SecondDisplayValue
                    FROM property1 LEFT JOIN property2 ON property1.[Key] = property2.[Key]
                    UNION SELECT
                      property2.[Key] AS PropertyKey,
                      property1.[Value] AS FirstValue,
                      property1.[DisplayValue] AS FirstDisplayValue,
                      property2.[Value] AS SecondValue,
                      property2.[DisplayValue] AS SecondDisplayValue
                    FROM property2 LEFT JOIN property1 ON property1.[Key] = property2.[Key]
                    WHERE property1.[Key] IS NULL;
                    ";
                // Guid.ToString gives lowercase text, so the ids are upper-cased before binding.
                // SQLite's = compares text case-sensitively, so the bound text must match the case
                // the ids are stored in.
                var rows = await connection.QueryAsync(expandPropertiesCommand, new
                {
                    configuratorfileId = configuratorFileId.ToString().ToUpper(),
                    firstElementId = firstElementId.ToString().ToUpper(),
                    secondElementId = secondElementId.ToString().ToUpper()
                });

                // Dapper returns dynamic rows, and each column is cast to string. A side with no
                // matching key yields null in its value and display value.
                return rows.Select(x => new MappingResult
                {
                    PropertyKey = (string)x.PropertyKey,
                    FirstValue = (string)x.FirstValue,
                    FirstDisplayValue = (string)x.FirstDisplayValue,
                    SecondValue = (string)x.SecondValue,
                    SecondDisplayValue = (string)x.SecondDisplayValue
                });
            }
        }
	}
}
