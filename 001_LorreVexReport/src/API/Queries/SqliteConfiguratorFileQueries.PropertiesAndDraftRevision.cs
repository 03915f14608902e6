/*
 * Reads element properties, element types, validation draft revisions and grouping results from
 * the SQLite report database through Dapper. Every method builds a DbConnectionWrapper around the
 * optional caller connection, takes its Connection, runs parameterised SQL and disposes the
 * wrapper when done. Ids are sent as upper-case text, so lookups only match ids stored in that
 * form. Dapper returns dynamic rows, which are copied into the API's DTOs by hand.
 */
using LorreVex.Report.API.Application;
using LorreVex.Report.API.DTO;
using DraftRevision = LorreVex.Report.API.DTO.DraftRevision;
using LorreVex.Share.API.Queries;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        public async Task<IEnumerable<Property>> GetProperties(Guid elementId, DbConnection? currentDbConnection = null)
        {
            // The wrapper is disposed at the end of this block, so the query and the copying both
            // finish inside it.
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;
                // A property row is returned only when its ElementId matches the element's Id. An
                // unknown element or one with no properties gives an empty list, not an error.
                var properties = await connection.QueryAsync(
                    @"
                    SELECT
                      property.[Key] AS [PropertyKey],
                      property.[Value] AS [Value],
                      property.[DisplayValue] AS [DisplayValue],
                      property.[ValueType] AS [ValueType],
                      property.[Category] AS [Category]
                    FROM
                      [Elements] element
                      JOIN [ElementProperties] property ON element.[Id] = property.[ElementId]
                    WHERE
                      element.[Id] = @elementId",
                    new { elementId = elementId.ToString().ToUpper() });

                // Each dynamic row is copied field by field. The SQL aliases must match these
                // member names, or the values come back null.
                var results = new List<Property>();
                foreach (var property in properties)
                {
                    results.Add(new Property
                    {
                        PropertyKey = property.PropertyKey,
                        Value = property.Value,
                        DisplayValue = property.DisplayValue,
                        ValueType = property.ValueType,
                        Category = property.Category
                    });
                }

                return results;
            }
        }

        public async Task<DraftRevision> GetValidationDraftRevision(Guid configuratorFileId, DbConnection? currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;
                var results = await connection.QueryAsync(
                    @"
                    SELECT
                      preview.[ValidationDraftId] AS [DraftId],
                      preview.[ValidationRevision] AS [Revision]
                    FROM
                      [Previews] preview
                    WHERE
                      preview.[ConfiguratorFileId] = @configuratorFileId
                    ",
                    new { configuratorFileId = configuratorFileId.ToString().ToUpper() });

                // Zero rows and several rows both throw, so callers can rely on exactly one
                // preview per configurator file. The message says "not found" even when there are
                // duplicates.
                if (results.Count() != 1)
                {
                    throw new Exception($"Not found any preview by configuratorFileId={configuratorFileId}");
                }

                var preview = results.First();
                return new DraftRevision
                {
                    DraftId = Guid.Parse(preview.DraftId),
                    Revision = (int)preview.Revision
                };
            }
        }

        public async Task<string?> GetElementType(Guid elementId, DbConnection? currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;
                var elements = await connection.QueryAsync(
                        "SELECT Type FROM Elements WHERE Id = @id",
                        new
                        {
                            id = elementId.ToString().ToUpper()
                        });

                // A missing element gives null rather than an exception. If several rows share the
                // id, the first one's Type is used.
                return elements.Any() ? (string?)elements.First().Type : null;
            }
        }

        public async Task<IEnumerable<GroupingResultProperty>> GetGroupingResultProperties(
            Guid configuratorFileId, string elementType, Guid firstId, Guid secondId, DbConnection? currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;
                // The first query lists every grouped property key for this file and element type.
                // The second query keeps only the keys whose candidate pair matches.
                var allKeys = await connection.QueryAsync(
                    @"
                SELECT
                  groupingResult.[PropertyKey]
                FROM
                  [GroupingResults] groupingResult
                WHERE
                  groupingResult.[ConfiguratorFileId] = @configuratorFileId
                  AND groupingResult.[ElementType] = @elementType",
                    new
                    {
                        configuratorFileId = configuratorFileId.ToString().ToUpper(),
                        elementType = elementType
                    });

                var allProperties = allKeys.Select(x => x.PropertyKey as string);

                // FirstId and SecondId are matched in the given order, so a pair stored as
                // (second, first) is not found.
                var resultsInSameGroup = await connection.QueryAsync(
                    @"
                SELECT
                  groupingResult.[PropertyKey]
                FROM
                  [GroupingResults] groupingResult
                  JOIN [GroupingResultCandidatePairs] candidatePair ON groupingResult.[Id] = candidatePair.[GroupingResultId]
                WHERE
                  groupingResult.[ConfiguratorFileId] = @configuratorFileId
                  AND groupingResult.[ElementType] = @elementType
                  AND candidatePair.[FirstId] = @firstId
                  AND candidatePair.[SecondId] = @secondId",
                    new
                    {
                        configuratorFileId = configuratorFileId.ToString().ToUpper(),
                        elementType = elementType,
                        firstId = firstId.ToString().ToUpper(),
                        secondId = secondId.ToString().ToUpper(),
                    });

                var propertiesInSameGroup = resultsInSameGroup.Select(x => x.PropertyKey as string);

                // This marks each key by whether the pair query returned it. For example, keys A,
                // B, C with B in the pair result give A false, B true and C false. A key repeated
                // in GroupingResults appears once per row. The projection is lazy and runs when
                // the caller enumerates it.
                return allProperties.Select(key => new GroupingResultProperty()
                {
                    PropertyKey = key,
                    InSameGroup = propertiesInSameGroup.Any(x => x == key)
                });
            }
        }
    }
}
