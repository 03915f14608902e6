/*
 * Reads component properties from a SQLite database through Dapper, either pairing two components'
 * properties by key or listing one component's properties. Both queries get a connection from
 * DbConnectionWrapper, which may wrap the caller's connection. Both bind component ids as
 * upper-case GUID strings and turn the dynamic rows into DTOs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Data.Common;
using Dapper;
using LorreVex.Report.Domain.Compare.IntegratedResultAggregate;
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;

namespace LorreVex.Report.API.Queries;

    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {

        /// <summary>
        /// Returns null for a null code; otherwise casts it to int and returns the matching
        /// ComponentType name.
        /// </summary>
        private string GetComponentType(dynamic type) => type == null ? null : Enumeration.FromValue<ComponentType>((int) type).Name;

        /// <summary>
        /// Same as the component helper, but looks the code up in ResultType.
        /// </summary>
        private string GetResultType(dynamic type) => type == null ? null : Enumeration.FromValue<ResultType>((int) type).Name;



        /// <summary>
        /// Emulates a full outer join of two components' property sets on Key. For example, if the
        /// first has keys A and B and the second has B and C, the rows are A (second values null),
        /// B (both filled) and C (first values null).
        /// </summary>
        public async Task<IEnumerable<MappingResult>> GetComponentMappingResults(Guid configuratorFileId,
            Guid firstComponentId,
            Guid secondComponentId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var dbConnection = connectionMgr.Connection; 
                // Only properties of elements of type 'Component' owned by each component count.
                // The second SELECT keeps only keys absent from the first set, so matched keys are
                // not returned twice; UNION also drops fully identical rows. Ids are bound as
                // upper-case strings, so the SQL equality compares against that text form.
                var queryResult = await dbConnection.QueryAsync(@"
                    WITH property1 AS (
                        SELECT Key, Value, DisplayValue
                        FROM [Elements] e1 JOIN [ElementProperties] p1 ON e1.[Id] = p1.[ElementId]
                        WHERE e1.[OwnerComponentId] = @firstComponentId AND e1.[Type] = 'Component'
                    ), property2 AS (
                        SELECT Key, Value, DisplayValue
                        FROM [Elements] e2 JOIN [ElementProperties] p2 ON e2.[Id] = p2.[ElementId]
                        WHERE e2.[OwnerComponentId] = @secondComponentId AND e2.[Type] = 'Component'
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
                    WHERE property1.[Key] IS NULL
                    ", new
                {
                    firstComponentId = firstComponentId.ToString().ToUpper(), secondComponentId = secondComponentId.ToString().ToUpper()
                });
                // Dapper buffers rows by default, so this lazy projection works on rows already
                // read.
                return queryResult.Select(x => new MappingResult()
                {
                    PropertyKey = x.PropertyKey,
                    FirstValue = x.FirstValue,
                    FirstDisplayValue = x.FirstDisplayValue,
                    SecondValue = x.SecondValue,
                    SecondDisplayValue = x.SecondDisplayValue
                });
            }
        }

        /// <summary>
        /// Lists every property of the component's 'Component' elements, adding value type and
        /// category; the Key column becomes PropertyKey.
        /// </summary>
        public async Task<IEnumerable<Property>> GetComponentMappingProperties(Guid componentId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var dbConnection = connectionMgr.Connection;
                var queryResult = await dbConnection.QueryAsync(@"
                    SELECT Key, Value, DisplayValue, ValueType, Category
                    FROM [Elements] element JOIN [ElementProperties] property ON element.[Id] = property.[ElementId]
                    WHERE element.[OwnerComponentId] = @componentId AND element.[Type] = 'Component'
                ", new
                {
                    componentId = componentId.ToString().ToUpper()
                });
                return queryResult.Select(x => new Property()
                {
                    PropertyKey = x.Key,
                    Value = x.Value,
                    DisplayValue = x.DisplayValue,
                    ValueType = x.ValueType,
                    Category = x.Category
                });
            }
        }
    }
