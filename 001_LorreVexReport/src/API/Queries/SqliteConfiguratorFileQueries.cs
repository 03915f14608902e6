/*
 * Reads comparison summaries for one configurator file from a SQLite database through Dapper and
 * maps them to report DTOs. Each public query wraps the caller's optional connection in a
 * DbConnectionWrapper, runs one SQL statement filtered by the file id, and builds its result from
 * the dynamic rows. Type and category summaries map one row to one object. Component summaries
 * come from a multi-table join whose rows are folded into per-component objects by
 * SetComponentSummary, which is defined in another part of this partial class.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Threading.Tasks;
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using Dapper;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        /// <summary>
        /// Kept per instance, but the constructor also copies it into a static member of
        /// DbConnectionWrapper.
        /// </summary>
        private readonly string _connectionString;

        public SqliteConfiguratorFileQueries(string connectionString)
        {
            // An empty or null connection string is rejected before any state is changed.
            if (string.IsNullOrEmpty(connectionString))
            {
                throw new ArgumentException(nameof(connectionString));
            }

            _connectionString = connectionString;

            // ConnectionString is set on the DbConnectionWrapper type itself, so it is shared by
            // every instance; constructing a second instance with another string replaces the
            // value for all of them.
            DbConnectionWrapper.ConnectionString = _connectionString;
        }

        /// <summary>
        /// Passing an existing connection lets the query run on the caller's connection; the
        /// parameter defaults to null.
        /// </summary>
        public async Task<IEnumerable<TypeSummary>> GetElementTypeSummaries(Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;

                // Sums the per-pair counts for each element type. Rows where either component id
                // is NULL are left out, so only components present on both sides count. For
                // example, two "Wall" rows with Same 2 and 3 give one "Wall" summary with Same 5.
                // The id is bound in uppercase hyphenated form, because SQLite's default text
                // comparison is case-sensitive.
                dynamic typeSummaries = await connection.QueryAsync(
                    @"
                    SELECT
                      ElementType,
                      sum(Same) AS Same,
                      sum(Diff) AS Diff,
                      sum(SourceOnly) AS SourceOnly,
                      sum(TargetOnly) AS TargetOnly
                    FROM
                      [TypeSummaries] typeSummary
                    WHERE
                      typeSummary.[ConfiguratorFileId] = @configuratorFileId
                      AND typeSummary.[FirstComponentId] IS NOT NULL
                      AND typeSummary.[SecondComponentId] IS NOT NULL
                    GROUP BY [ElementType]
                    ", new { configuratorFileId = configuratorFileId.ToString().ToUpper() });

                var summaries = new List<TypeSummary>();
                foreach (var item in typeSummaries)
                {
                    // Each aggregated row becomes one TypeSummary. The casts convert the dynamic
                    // column values to the DTO's int fields at run time.
                    summaries.Add(new TypeSummary
                    {
                        ElementType = (string)item.ElementType,
                        Same = (int)item.Same,
                        Diff = (int)item.Diff,
                        SourceOnly = (int)item.SourceOnly,
                        TargetOnly = (int)item.TargetOnly
                    });
                }

                return summaries;
            }
        }

        public async Task<IEnumerable<CategorySummary>> GetCategorySummaries(Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;

                // Unlike the type query, this one does no grouping, so each stored category row
                // becomes its own summary.
                dynamic categorySummaries = await connection.QueryAsync(
                    @"
                    SELECT
                      ElementType,
                      Category,
                      Same,
                      Diff,
                      CantCompare
                    FROM
                      [CategorySummaries] categorySummary
                    WHERE
                      categorySummary.[ConfiguratorFileId] = @configuratorFileId
                    ", new { configuratorFileId = configuratorFileId.ToString().ToUpper() });

                var summaries = new List<CategorySummary>();
                foreach (var item in categorySummaries)
                {
                    summaries.Add(new CategorySummary
                    {
                        ElementType = (string)item.ElementType,
                        Category = (string)item.Category,
                        Same = (int)item.Same,
                        Diff = (int)item.Diff,
                        CantCompare = (int)item.CantCompare
                    });
                }

                return summaries;
            }
        }

        public async Task<IEnumerable<ComponentSummary>> GetComponentSummaries(Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                var connection = connectionMgr.Connection;

                // The ifnull(..., '-') joins let a NULL component id match a NULL id in the
                // summary tables, since NULL = NULL is not true in SQL. A component that exists on
                // only one side still finds its summary rows this way. The three LEFT JOINs
                // multiply rows, so one component with 3 type rows, 2 geometry-diff rows and 1
                // brep row comes back as 6 rows. The plain joins to Components leave the name and
                // type columns NULL for a missing side.
                dynamic componentSummaryRows = await connection.QueryAsync(
                    @"
                    SELECT
                      componentSummary.[ConfiguratorFileId] AS ConfiguratorFileId,
                      componentSummary.[ComponentResultId] AS ComponentResultId,
                      componentSummary.[FirstComponentId] AS FirstComponentId,
                      componentSummary.[SecondComponentId] AS SecondComponentId,
                      first.[Name] AS FirstComponentName,
                      second.[Name] AS SecondComponentName,
                      first.[Type] AS FirstComponentType,
                      second.[Type] AS SecondComponentType,
                      first.[EnfId] AS FirstComponentEnfId,
                      second.[EnfId] AS SecondComponentEnfId,
                      first.[GeometryType] AS FirstComponentGeometryType,
                      second.[GeometryType] AS SecondComponentGeometryType,
                      first.[BoundingBox] AS FirstComponentBoundingBox,
                      second.[BoundingBox] AS SecondComponentBoundingBox,
                      componentSummary.[Result] AS Result,
                      typeSummary.[ElementType] AS ElementType,
                      typeSummary.[Same] AS Same,
                      typeSummary.[Diff] AS Diff,
                      typeSummary.[SourceOnly] AS SourceOnly,
                      typeSummary.[TargetOnly] AS TargetOnly,
                      geomDiffTypeSummary.[GeomDiffType] AS GeomDiffType,
                      geomDiffTypeSummary.[Diff] AS GeomDiff,
                      brepAttrTypeSummary.[BrepAttrType] AS BrepAttrType,
                      brepAttrTypeSummary.[Same] AS BrepAttrSame,
                      brepAttrTypeSummary.[Diff] AS BrepAttrDiff,
                      brepAttrTypeSummary.[SourceOnly] AS BrepAttrSourceOnly,
                      brepAttrTypeSummary.[TargetOnly] AS BrepAttrTargetOnly
                    FROM
                      [ComponentSummaries] componentSummary
                      LEFT JOIN [TypeSummaries] typeSummary
                        ON ifnull(componentSummary.[FirstComponentId], '-') = ifnull(typeSummary.[FirstComponentId], '-')
                        AND ifnull(componentSummary.[SecondComponentId], '-') = ifnull(typeSummary.[SecondComponentId], '-')
                      LEFT JOIN [GeomDiffTypeSummaries] geomDiffTypeSummary
                        ON ifnull(componentSummary.[FirstComponentId], '-') = ifnull(geomDiffTypeSummary.[FirstComponentId], '-')
                        AND ifnull(componentSummary.[SecondComponentId], '-') = ifnull(geomDiffTypeSummary.[SecondComponentId], '-')
                      LEFT JOIN [BrepAttrTypeSummaries] brepAttrTypeSummary
                        ON ifnull(componentSummary.[FirstComponentId], '-') = ifnull(brepAttrTypeSummary.[FirstComponentId], '-')
                        AND ifnull(componentSummary.[SecondComponentId], '-') = ifnull(brepAttrTypeSummary.[SecondComponentId], '-')
                      LEFT JOIN [Components] first ON componentSummary.[FirstComponentId] = first.[Id]
                      LEFT JOIN [Components] second ON componentSummary.[SecondComponentId] = second.[Id]
                    WHERE
                      componentSummary.[ConfiguratorFileId] = @configuratorFileId", new { configuratorFileId = configuratorFileId.ToString().ToUpper() });

                // Holds one ComponentSummary per string key, and every joined row for the same key
                // is folded into that entry.
                Dictionary<string, ComponentSummary> summaries = new Dictionary<string, ComponentSummary>();
                // These three sets start empty and the same instances are passed for every row, so
                // whatever SetComponentSummary records in them carries across the whole result
                // set.
                HashSet<string> processedTypeSummaries = new HashSet<string>();
                HashSet<string> processedGeomDiffTypeSummaries = new HashSet<string>();
                HashSet<string> processedBrepAttrTypeSummaries = new HashSet<string>();

                foreach (var item in componentSummaryRows)
                {
                    SetComponentSummary(item, summaries, processedTypeSummaries, processedGeomDiffTypeSummaries, processedBrepAttrTypeSummaries);
                }

                // Returns the dictionary's values, so the order is not tied to the SQL row order.
                return summaries.Values;
            }
        }
    }
}
