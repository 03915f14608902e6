/*
 * Reads compare results and elements for a configurator file from SQLite with Dapper dynamic
 * queries and maps the rows into report DTOs. GetInstanceCompareResults joins each instance pair
 * with its property keys, the two instances' property values and any stored per-key result. It
 * then turns the stored integer result into a name through GetCompareResultName. GetElements lists
 * the elements owned by one component. Both methods accept an optional existing connection through
 * DbConnectionWrapper and pass Guids as uppercase strings.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Share.API.Queries;
using Dapper;
using LorreVex.Report.API.DTO;
using LorreVex.Report.Domain.Type;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {

        public async Task<IEnumerable<InstanceCompareResult>> GetInstanceCompareResults(Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            // The caller may supply its own connection; the using declaration disposes the wrapper
            // when the method returns.
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var conn = connectionMgr.Connection;

            // The property tables are LEFT JOINed, so a key missing on either instance still gives
            // a row with null values instead of being dropped. A key with no stored result gives a
            // null Result. IS is SQLite's null-aware equality, so key rows match pairs even where
            // an instance id is null. Both the results and the keys are filtered by the same file
            // id, so keys from other files are not mixed in.
            dynamic dynamicResults = await conn.QueryAsync(@"
                    SELECT
                      propertyResult.[Result] AS Result,
                      propertyKey.[PropertyKey] AS PropertyKey,
                      firstProperty.[Value] AS FirstValue,
                      secondProperty.[Value] AS SecondValue,
                      firstProperty.[DisplayValue] AS FirstDisplayValue,
                      secondProperty.[DisplayValue] AS SecondDisplayValue,
                      instancePair.[FirstInstanceId] AS FirstOwnerInstanceId,
                      instancePair.[SecondInstanceId] AS SecondOwnerInstanceId,
                      firstProperty.[ValueType] AS ValueType
                    FROM
                      [InstancePairs] instancePair
                      JOIN [InstanceResults] instanceResult ON instancePair.[Id] = instanceResult.[InstancePairId]
                      JOIN [Instances] firstInstance ON instancePair.[FirstInstanceId] = firstInstance.[Id]
                      JOIN [Instances] secondInstance ON instancePair.[SecondInstanceId] = secondInstance.[Id]
                      JOIN [InstancePropertyKeys] propertyKey ON propertyKey.[FirstInstanceId] IS instancePair.[FirstInstanceId] AND propertyKey.[SecondInstanceId] IS instancePair.[SecondInstanceId]
                      LEFT JOIN [InstanceProperties] firstProperty ON firstInstance.[Id] = firstProperty.[InstanceId] AND propertyKey.[PropertyKey] = firstProperty.[Key]
                      LEFT JOIN [InstanceProperties] secondProperty ON secondInstance.[Id] = secondProperty.[InstanceId] AND propertyKey.[PropertyKey] = secondProperty.[Key]
                      LEFT JOIN [InstancePropertyResults] propertyResult ON instanceResult.[Id] = propertyResult.[InstanceResultId] AND propertyKey.[PropertyKey] = propertyResult.[Key]
                    WHERE
                      instanceResult.[ConfiguratorFileId] = @configuratorFileId AND
                      propertyKey.[ConfiguratorFileId] = @configuratorFileId
                    ", new
            {
                configuratorFileId = configuratorFileId.ToString().ToUpper()
            });

            // Each joined row becomes one InstanceCompareResult; because the rows are dynamic, a
            // misspelled column alias would only fail at run time.
            return ((IEnumerable<dynamic>)dynamicResults)
                .Select(x => new InstanceCompareResult()
                {
                    Result = GetCompareResultName((int?)x.Result),
                    PropertyKey = x.PropertyKey,
                    FirstValue = x.FirstValue,
                    SecondValue = x.SecondValue,
                    FirstDisplayValue = x.FirstDisplayValue,
                    SecondDisplayValue = x.SecondDisplayValue,
                    FirstOwnerInstanceId = x.FirstOwnerInstanceId,
                    SecondOwnerInstanceId = x.SecondOwnerInstanceId,
                });
        }

        /// <summary>
        /// A null code means no InstancePropertyResults row matched the key, so it reports
        /// NotCompare. For example, a key present only on the first instance with no stored result
        /// yields NotCompare.
        /// </summary>
        private string GetCompareResultName(int? result)
        {
            if(result == null)
            {
                return Result.NotCompare.Name;
            }
            else
            {
                // FromValue looks up the Result enumeration member whose value equals the stored
                // integer.
                return Share.Domain.Enumeration.FromValue<Result>(result.Value).Name;
            }
        }

        public async Task<IEnumerable<Element>> GetElements(Guid componentId, DbConnection currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var conn = connectionMgr.Connection;

            // Elements are matched by owner component, with the Guid uppercased to match the
            // stored text.
            dynamic dynamicEles = await conn.QueryAsync(@"
                    SELECT
                      element.[Id],
                      element.[Type],
                      element.[Name],
                      element.[BoundingBox],
                      element.[ReferencePlane]
                    FROM
                      [Elements] element
                    WHERE
                      element.[OwnerComponentId] = @componentId", new
            {
                componentId = componentId.ToString().ToUpper()
            });

            // The Type column is copied into ElementType; if no rows match, an empty list is
            // returned.
            var results = new List<Element>();
            foreach (var ele in dynamicEles)
            {
                results.Add(new Element()
                {
                    Id = ele.Id,
                    ElementType = ele.Type,
                    Name = ele.Name,
                    BoundingBox = ele.BoundingBox,
                    ReferencePlane = ele.ReferencePlane,
                });
            }
            return results;
        }
    }
}
