/*
 * Reads the property-by-property comparison results stored for a configurator file from SQLite and
 * maps them to CompareResult DTOs. The query can be narrowed to one element pair or return every
 * pair. It runs on a caller-supplied connection or on one opened by DbConnectionWrapper, and the
 * returned rows are projected lazily into the DTO shape.
 */
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using Dapper;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        /// <summary>
        /// Both element ids must be given, or both must be Guid.Empty to select every pair of the
        /// file; supplying only one of them throws.
        /// </summary>
        public async Task<IEnumerable<CompareResult>> GetCompareResults(
            Guid configuratorFileId,
            Guid firstElementId,
            Guid secondElementId,
            DbConnection currentDbConnection = null)
        {
            // This extra WHERE fragment is spliced into the query text below, while the ids
            // themselves still travel as bound parameters.
            var elementPairPolicy = @"
                AND elementPair.[FirstElementId] = @firstElementId
                AND elementPair.[SecondElementId] = @secondElementId";

            // With both ids empty the fragment is dropped, so the pair parameters are sent but not
            // referenced.
            if (firstElementId == Guid.Empty && secondElementId == Guid.Empty)
            {
                elementPairPolicy = "";
            }
            else if (firstElementId == Guid.Empty || secondElementId == Guid.Empty)
            {
                throw new Exception("Parameters firstElementId or secondElementId are invalid.");
            }

            // The wrapper is disposed when the method returns, after QueryAsync has finished
            // reading rows.
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);

            // SQLite's IS treats two NULLs as equal, so a pair whose first or second element is
            // NULL still matches its property keys. The LEFT JOINs keep a key row even when one
            // side lacks that property or no result was stored, leaving those columns null. Ids
            // are sent as upper-case GUID text, so stored ids must be in that form to match.
            var queryResult = await connectionMgr.Connection.QueryAsync<dynamic>(
                $@"
                    SELECT
                      propertyResult.[Result] AS Result,
                      propertyKey.[PropertyKey] AS PropertyKey,
                      firstProperty.[Value] AS FirstValue,
                      secondProperty.[Value] AS SecondValue,
                      firstProperty.[DisplayValue] AS FirstDisplayValue,
                      secondProperty.[DisplayValue] AS SecondDisplayValue,
                      elementPair.[FirstElementId] AS FirstOwnerElementId,
                      elementPair.[SecondElementId] AS SecondOwnerElementId,
                      firstProperty.[ValueType] AS ValueType
                    FROM
                      [ElementPairs] elementPair
                      JOIN [ElementResults] elementResult ON elementPair.[Id] = elementResult.[ElementPairId]
                      JOIN [ElementPropertyKeys] propertyKey ON propertyKey.[FirstElementId] IS elementPair.[FirstElementId] AND propertyKey.[SecondElementId] IS elementPair.[SecondElementId]
                      LEFT JOIN [ElementProperties] firstProperty ON elementPair.[FirstElementId] = firstProperty.[ElementId] AND propertyKey.[PropertyKey] = firstProperty.[Key]
                      LEFT JOIN [ElementProperties] secondProperty ON elementPair.[SecondElementId] = secondProperty.[ElementId] AND propertyKey.[PropertyKey] = secondProperty.[Key]
                      LEFT JOIN [ElementPropertyResults] propertyResult ON elementResult.[Id] = propertyResult.[ElementResultId] AND propertyKey.[PropertyKey] = propertyResult.[Key]
                    WHERE
                      elementResult.[ConfiguratorFileId] = @configuratorFileId AND
                      propertyKey.[ConfiguratorFileId] = @configuratorFileId
                      {elementPairPolicy}
                    ",
                new
                {
                    configuratorFileId = configuratorFileId.ToString().ToUpper(),
                    firstElementId = firstElementId.ToString().ToUpper(),
                    secondElementId = secondElementId.ToString().ToUpper(),
                });

            // The projection is deferred and runs again on each enumeration of the returned
            // sequence.
            return queryResult.Select(x =>
            {
                return new CompareResult
                {
                    Result = GetCompareResultName((int?)x.Result),
                    PropertyKey = x.PropertyKey,
                    FirstValue = x.FirstValue,
                    SecondValue = x.SecondValue,
                    FirstDisplayValue = x.FirstDisplayValue,
                    SecondDisplayValue = x.SecondDisplayValue,
                    FirstOwnerElementId = x.FirstOwnerElementId,
                    SecondOwnerElementId = x.SecondOwnerElementId,
                };
            });
        }
    }
}
