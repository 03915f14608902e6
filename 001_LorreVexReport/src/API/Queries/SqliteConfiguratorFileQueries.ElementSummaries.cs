using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;
using LorreVex.Report.Domain.Type;
using LorreVex.Report.API.Queries;
using Dapper;
using System.Collections.Generic;
using System.Data.Common;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Queries
{
    // QUERIES - CLASS - SQLITE CONFIGURATORS FILE - BEGIN
    /// <summary>
    /// This class is used to execute queries to the database containing configurator files.
    /// </summary>
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        // QUERIES - CLASS - SQLITE CONFIGURATORS FILE - GET ELEMENT SUMMARIES - BEGIN
        /// <summary>
        /// This method fetches element summaries in the database that are associated with a configurator file.
        /// </summary>
        /// <param name="configuratorFileId">ID of the configurator file to query.</param>
        /// <param name="firstComponentId">One of two component IDs used to filter the list of element summaries.
        /// If one of the component IDs is unknown, use Guid.Empty to prevent this filter.</param>
        /// <param name="secondComponentId">One of two component IDs used to filter the list of element summaries.
        /// If one of the component IDs is unknown, use Guid.Empty to prevent this filter.</param>
        /// <param name="elementType">Type of the element to search for. Uses following format "bstr:ABC".
        /// Do not filter by element type using null or an empty string.</param>
        /// <param name="currentDbConnection">Current database connection. If null, a new
        /// connection will be opened.</param>
        /// <returns>A list of element summaries.</returns>
        public async Task<IEnumerable<ElementSummary>> GetElementSummaries(Guid configuratorFileId, Guid firstComponentId,
            Guid secondComponentId, string elementType, DbConnection currentDbConnection = null)
        {
            // Prepare filters
            string componentIdMatch = @"
                AND summary.[FirstComponentId] = @firstComponentId
                AND summary.[SecondComponentId] = @secondComponentId";
            // Only these fixed fragments are spliced into the SQL text; every value is still bound
            // as a parameter, so caller input never becomes part of the statement.
            string elementTypeMatch = $@"AND summary.[ElementType] = @elementType";

            // - Exclude filter
            if (firstComponentId == Guid.Empty && secondComponentId == Guid.Empty)
            {
                // Both ids empty means no component filtering, so every summary of the
                // configurator file is kept.
                componentIdMatch = "";
            }

            // - Check input
            else if (firstComponentId == Guid.Empty || secondComponentId == Guid.Empty)
            {
                // Exactly one empty id is rejected rather than treated as a half filter. The pair
                // is also order-sensitive: the first id is only matched against FirstComponentId,
                // so a swapped pair returns nothing.
                throw new Exception("Parameters firstComponentId or secondComponentId are invalid.");
            }
            // Null, empty or whitespace-only element types all drop the type filter. The parameter
            // is still bound but is not referenced by the SQL.
            if (String.IsNullOrWhiteSpace(elementType)) elementTypeMatch = "";

            // Manage connection
            var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            // The wrapper is disposed when the block exits, including when the query throws. Ids
            // are passed as upper-case strings because SQLite compares text with case-sensitive
            // BINARY collation by default, so they must match the stored form exactly.
            using (connectionMgr)
            {
                // Fetch summaries
                var result = await connectionMgr.Connection.QueryAsync(
                    $@"
                    SELECT
                      [FirstElementId],
                      [SecondElementId],
                      [ElementType],
                      first.[Name] AS FirstElementName,
                      second.[Name] AS SecondElementName,
                      first.[EnfId] AS FirstElementEnfId,
                      second.[EnfId] AS SecondElementEnfId,
                      summary.[FirstComponentId] AS FirstOwnerComponentId,
                      summary.[SecondComponentId] AS SecondOwnerComponentId,
                      first.[BoundingBox] As FirstElementBoundingBox,
                      second.[BoundingBox] As SecondElementBoundingBox,
                      first.[ReferencePlane] As FirstElementReferencePlane,
                      second.[ReferencePlane] As SecondElementReferencePlane,
                      summary.[ElementResultId],
                      [Result]
                    FROM
                      [ElementSummaries] summary
                      LEFT JOIN [Elements] first ON summary.[FirstElementId] = first.[Id]
                      LEFT JOIN [Elements] second ON summary.[SecondElementId] = second.[Id]
                    WHERE
                      summary.[ConfiguratorFileId] = @configuratorFileId
                      {componentIdMatch}
                      {elementTypeMatch}
                    ",
                    param: new
                    {
                        configuratorFileId = configuratorFileId.ToString().ToUpper(),
                        firstComponentId = firstComponentId.ToString().ToUpper(),
                        secondComponentId = secondComponentId.ToString().ToUpper(),
                        elementType = elementType
                    }
                );

                // Dapper buffers the rows by default, so this lazy projection reads rows already
                // in memory after the connection wrapper is disposed. Result is read as an integer
                // code and turned into its enumeration name, so a null Result would fail the cast.
                return result.Select(x => new ElementSummary()
                {
                    ElementType = x.ElementType,
                    FirstElementId = x.FirstElementId,
                    SecondElementId = x.SecondElementId,
                    FirstElementName = x.FirstElementName,
                    SecondElementName = x.SecondElementName,
                    FirstElementEnfId = x.FirstElementEnfId,
                    SecondElementEnfId = x.SecondElementEnfId,
                    FirstOwnerComponentId = x.FirstOwnerComponentId,
                    SecondOwnerComponentId = x.SecondOwnerComponentId,
                    FirstElementBoundingBox = x.FirstElementBoundingBox,
                    SecondElementBoundingBox = x.SecondElementBoundingBox,
                    FirstElementReferencePlane = x.FirstElementReferencePlane,
                    SecondElementReferencePlane = x.SecondElementReferencePlane,
                    ElementResultId = x.ElementResultId,
                    Result = Enumeration.FromValue<Result>((int)x.Result).Name
                });
            }
        }
        // QUERIES - CLASS - SQLITE CONFIGURATORS FILE - GET ELEMENT SUMMARIES - END
    }
    // QUERIES - CLASS - SQLITE CONFIGURATORS FILE - END
}
