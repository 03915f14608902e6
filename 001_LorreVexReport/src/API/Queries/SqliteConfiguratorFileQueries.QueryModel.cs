/*
 * Rebuilds the per-file summary and property-key tables in SQLite from the stored comparison
 * results for one configurator file. All earlier rows for that file are deleted, and then each
 * table is filled by an INSERT ... SELECT in a fixed order, because later steps read tables built
 * by earlier ones. Element summaries feed the type summaries. The type, boundary attribute and
 * geometry difference summaries feed the component summaries, and the component summaries feed the
 * instance summaries. CreateQueryModelInTransaction runs the whole rebuild on one new connection
 * inside a single transaction.
 */
using System;
using System.Data.Common;
using System.Data.SQLite;
using System.Threading.Tasks;
using Dapper;
using LorreVex.Share.API.Queries;
using LorreVex.Report.Domain.Type;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        /// <summary>
        /// Every statement runs on the Connection of a DbConnectionWrapper built from the optional
        /// argument. CreateQueryModelInTransaction passes its own open connection so that all
        /// deletes and inserts share its transaction. Each INSERT has no column list, so its SELECT
        /// columns must stay in the same order as the target table's columns.
        /// </summary>
        public async Task CreateQueryModel(Guid configuratorFileId, DbConnection currentDbConnection = null)
        {
            using (var connectionMgr = new DbConnectionWrapper(currentDbConnection))
            {
                // Guid.ToString gives lower-case hex with hyphens, and ToUpper turns it to upper
                // case. The @fileId filters therefore match ids stored in that upper-case text
                // form.
                var fileId = configuratorFileId.ToString().ToUpper();
                var connection = connectionMgr.Connection;

                // Clearing every summary table for this file first makes the rebuild repeatable.
                // Without these deletes, a second run would add a second copy of each row. Rows of
                // other files are not touched.
                await connection.QueryAsync("DELETE FROM [ElementSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [TypeSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [ComponentSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [InstanceSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [CategorySummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [GeomDiffTypeSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [BrepAttrTypeSummaries] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [ElementPropertyKeys] WHERE [ConfiguratorFileId] = @fileId", new { fileId });
                await connection.QueryAsync("DELETE FROM [InstancePropertyKeys] WHERE [ConfiguratorFileId] = @fileId", new { fileId });

                // Counts property results per element type and property category. Count(x = id OR
                // NULL) counts only matching rows: a true comparison gives 1, and a false one OR
                // NULL gives NULL, which COUNT skips. For example, results Same, Diff, Same give
                // Same=2, Diff=1, CantCompare=0. Only the pair's first element is joined, so pairs
                // without a first element add nothing here. Properties whose Category is NULL are
                // left out. The Result ids are written into the SQL text, while fileId stays a
                // parameter.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [CategorySummaries]
                    SELECT
                        elementResult.[ConfiguratorFileId],
                        element.[Type] AS ElementType,
                        elementProperty.[Category] AS Category,
                        Count(elementPropertyResult.[Result] = {Result.Same.Id} OR NULL) AS Same,
                        Count(elementPropertyResult.[Result] = {Result.Diff.Id} OR NULL) AS Diff,
                        Count(elementPropertyResult.[Result] = {Result.CantCompare.Id} OR NULL) AS CantCompare
                    FROM
                        [ElementResults] elementResult
                        JOIN [ElementPropertyResults] elementPropertyResult ON elementPropertyResult.[ElementResultId] = elementResult.[Id]
                        JOIN [ElementPairs] elementPair ON elementPair.[Id] = elementResult.[elementPairId]
                        JOIN [Elements] element ON elementPair.[FirstElementId] = element.[Id]
                        JOIN [ElementProperties] elementProperty ON elementProperty.[ElementId] = element.[Id] AND elementPropertyResult.[Key] = elementProperty.[Key]
                    WHERE
                        elementResult.[ConfiguratorFileId] = @fileId AND elementProperty.[Category] IS NOT NULL
                    GROUP BY element.[Type], elementProperty.[Category]
                    ", new { fileId });

                // Writes one row per element result with an overall Result. A missing first
                // element gives TargetOnly, a missing second gives SourceOnly, any property result
                // that is Diff, SourceOnly or TargetOnly gives Diff, and otherwise the row is
                // Same. The DISTINCT subquery keeps that LEFT JOIN to at most one row per element
                // result. The type setting joins on either side's type and must be enabled for
                // this file. Elements whose type has no such setting are dropped, and a pair whose
                // two types are both enabled yields one row per type.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [ElementSummaries]
                    SELECT
                        elementResult.[ConfiguratorFileId],
                        elementResult.[Id] AS ElementResultId,
                        ownerComponentPair.[Id] AS ComponentPairId,
                        ownerComponentPair.[FirstComponentId],
                        ownerComponentPair.[SecondComponentId],
                        firstElement.[Id],
                        secondElement.[Id],
                        elementTypeSetting.[TypeKey],
                        CASE
                            WHEN elementPair.[FirstElementId] IS NULL THEN {Result.TargetOnly.Id}
                            WHEN elementPair.[SecondElementId] IS NULL THEN {Result.SourceOnly.Id}
                            WHEN propertyResult.[ElementResultId] IS NULL THEN {Result.Same.Id}
                            ELSE {Result.Diff.Id}
                        END AS Result
                    FROM
                        [ElementResults] elementResult
                        JOIN [ElementPairs] elementPair ON elementPair.[Id] = elementResult.[elementPairId]
                        JOIN [ComponentPairs] ownerComponentPair ON ownerComponentPair.[Id] = elementPair.[OwnerComponentPairId]
                        LEFT JOIN [Elements] firstElement ON elementPair.[FirstElementId] = firstElement.[Id]
                        LEFT JOIN [Elements] secondElement ON elementPair.[SecondElementId] = secondElement.[Id]
                        JOIN [ElementTypeSettings] elementTypeSetting ON elementTypeSetting.[TypeKey] = firstElement.[Type] OR elementTypeSetting.[TypeKey] = secondElement.[Type]
                        LEFT JOIN (
                            SELECT DISTINCT [ElementResultId]
                            FROM [ElementPropertyResults]
                            WHERE [Result] IN ({Result.Diff.Id}, {Result.SourceOnly.Id}, {Result.TargetOnly.Id})
                        ) AS propertyResult ON elementResult.[Id] = propertyResult.[ElementResultId]
                    WHERE
                        elementResult.[ConfiguratorFileId] = @fileId
                        AND elementTypeSetting.[ConfiguratorFileId] = @fileId
                        AND elementTypeSetting.[IsEnabled] = 1", new { fileId });

                // Reads the ElementSummaries just built, so it must run after the previous step.
                // Rows are grouped by the two component ids and element type, and each Result is
                // counted. For example, three rows of type X under one pair with results Same,
                // Same, Diff give Same=2, Diff=1, SourceOnly=0, TargetOnly=0.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [TypeSummaries]
                    SELECT
                        elementSummary.[ConfiguratorFileId],
                        elementSummary.[ComponentPairId],
                        elementSummary.[FirstComponentId],
                        elementSummary.[SecondComponentId],
                        elementSummary.[ElementType],
                        Count(elementSummary.[Result] = {Result.Same.Id} OR NULL) AS Same,
                        Count(elementSummary.[Result] = {Result.Diff.Id} OR NULL) AS Diff,
                        Count(elementSummary.[Result] = {Result.SourceOnly.Id} OR NULL) As SourceOnly,
                        Count(elementSummary.[Result] = {Result.TargetOnly.Id} OR NULL) As TargetOnly
                    FROM
                        [ElementSummaries] elementSummary
                    WHERE
                        elementSummary.[ConfiguratorFileId] = @fileId
                    GROUP BY elementSummary.[FirstComponentId], elementSummary.[SecondComponentId], elementSummary.[ElementType]", new { fileId });

                // Every geometry difference row counts as one Diff per owner component pair and
                // difference type. A row here therefore always has Diff of at least 1, and pairs
                // with no recorded geometry differences get no row. The component step treats that
                // absence as Same.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [GeomDiffTypeSummaries]
                    SELECT
                        geomDiffResult.[ConfiguratorFileId],
                        componentPair.[Id] AS ComponentPairId,
                        componentPair.[FirstComponentId],
                        componentPair.[SecondComponentId],
                        geomDiffResult.[GeomDiffType],
                        Count(1) AS Diff
                    FROM
                        [GeomDiffResults] geomDiffResult
                        JOIN [ComponentPairs] componentPair ON geomDiffResult.[OwnerComponentPairId] = componentPair.[Id]
                    WHERE
                        geomDiffResult.[ConfiguratorFileId] = @fileId
                    GROUP BY geomDiffResult.[OwnerComponentPairId], geomDiffResult.[GeomDiffType]", new { fileId });

                // Same pattern as the type summaries, but grouped per owner component pair and
                // boundary attribute type from BrepAttrResults. It counts Same, Diff, SourceOnly
                // and TargetOnly with the COUNT-of-true idiom. The component step reads this
                // table, so it must be built before it.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [BrepAttrTypeSummaries]
                    SELECT
                        brepAttrResult.[ConfiguratorFileId],
                        componentPair.[Id] AS ComponentPairId,
                        componentPair.[FirstComponentId],
                        componentPair.[SecondComponentId],
                        brepAttrResult.[BrepAttrType],
                        Count(brepAttrResult.[Result] = {Result.Same.Id} OR NULL) AS Same,
                        Count(brepAttrResult.[Result] = {Result.Diff.Id} OR NULL) AS Diff,
                        Count(brepAttrResult.[Result] = {Result.SourceOnly.Id} OR NULL) As SourceOnly,
                        Count(brepAttrResult.[Result] = {Result.TargetOnly.Id} OR NULL) As TargetOnly
                    FROM
                        [BrepAttrResults] brepAttrResult
                        JOIN [ComponentPairs] componentPair ON brepAttrResult.[OwnerComponentPairId] = componentPair.[Id]
                    WHERE
                        brepAttrResult.[ConfiguratorFileId] = @fileId
                    GROUP BY brepAttrResult.[OwnerComponentPairId], brepAttrResult.[BrepAttrType]", new { fileId });

                // A component pair is judged in this order: a missing side, then a Result already
                // set on the pair, then element type differences, then boundary attribute
                // differences, then geometry differences. A NULL summary column means no rows were
                // joined for it; the pair is Same only when that holds for the stage and every
                // later one. This step reads the three type-summary tables, so they must already
                // be rebuilt for this file.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [ComponentSummaries]
                    SELECT
                        componentResult.[ConfiguratorFileId],
                        componentResult.[Id],
                        componentPair.[FirstComponentId],
                        componentPair.[SecondComponentId],
                        CASE
                            WHEN componentPair.[FirstComponentId] IS NULL THEN {Result.TargetOnly.Id}
                            WHEN componentPair.[SecondComponentId] IS NULL THEN {Result.SourceOnly.Id}
                            WHEN componentPair.[Result] IS NOT NULL THEN componentPair.[Result]
                            WHEN typeSummary.[Diff] IS NULL AND brepAttrTypeSummary.[Diff] IS NULL AND geomDiffTypeSummary.[Diff] IS NULL THEN {Result.Same.Id}
                            WHEN Count(typeSummary.Diff > 0 OR typeSummary.SourceOnly > 0 OR typeSummary.TargetOnly > 0 OR NULL) > 0 THEN {Result.Diff.Id}
                            WHEN brepAttrTypeSummary.[Diff] IS NULL AND geomDiffTypeSummary.[Diff] IS NULL THEN {Result.Same.Id}
                            WHEN Count(brepAttrTypeSummary.Diff > 0 OR brepAttrTypeSummary.SourceOnly > 0 OR brepAttrTypeSummary.TargetOnly > 0 OR NULL) > 0 THEN {Result.Diff.Id}
                            WHEN geomDiffTypeSummary.[Diff] IS NULL THEN {Result.Same.Id}
                            WHEN Count(geomDiffTypeSummary.Diff > 0 OR NULL) > 0 THEN {Result.Diff.Id}
                            ELSE {Result.Same.Id}
                        END AS Result
                    FROM
                        [ComponentResults] componentResult
                        JOIN [ComponentPairs] componentPair ON componentResult.[ComponentPairId] = componentPair.[Id]
                        LEFT JOIN [TypeSummaries] typeSummary ON typeSummary.[ComponentPairId] = componentPair.[Id]
                        LEFT JOIN [BrepAttrTypeSummaries] brepAttrTypeSummary ON brepAttrTypeSummary.[ComponentPairId] = componentPair.[Id]
                        LEFT JOIN [GeomDiffTypeSummaries] geomDiffTypeSummary ON geomDiffTypeSummary.[ComponentPairId] = componentPair.[Id]
                    WHERE
                        componentResult.[ConfiguratorFileId] = @fileId
                    GROUP BY componentPair.[FirstComponentId], componentPair.[SecondComponentId];", new { fileId });

                // Must run after ComponentSummaries, which it joins on the two instances' original
                // component ids. A missing side gives TargetOnly or SourceOnly. Otherwise a
                // component summary of NotCompare or Diff is carried over to the instance. After
                // that, any differing instance property result gives Diff, and anything else is
                // Same. IS compares safely with NULL: when no component summary matches, both
                // tests are false and the property check decides.
                await connection.QueryAsync(
                    $@"
                    INSERT INTO [InstanceSummaries]
                    SELECT
                        instanceResult.[ConfiguratorFileId],
                        instanceResult.[Id],
                        firstInstance.[Id],
                        secondInstance.[Id],
                        CASE
                            WHEN instancePair.[FirstInstanceId] IS NULL THEN {Result.TargetOnly.Id}
                            WHEN instancePair.[SecondInstanceId] IS NULL THEN {Result.SourceOnly.Id}
                            WHEN componentSummary.[Result] IS {Result.NotCompare.Id} THEN {Result.NotCompare.Id}
                            WHEN componentSummary.[Result] IS {Result.Diff.Id} THEN {Result.Diff.Id}
                            WHEN propertyResult.[InstanceResultId] IS NULL THEN {Result.Same.Id}
                            ELSE {Result.Diff.Id}
                        END AS Result
                    FROM
                        [InstanceResults] instanceResult
                        JOIN [InstancePairs] instancePair ON instancePair.[Id] = instanceResult.[instancePairId]
                        LEFT JOIN [Instances] firstInstance ON instancePair.[firstInstanceId] = firstInstance.[Id]
                        LEFT JOIN [Instances] secondInstance ON instancePair.[secondInstanceId] = secondInstance.[Id]
                        LEFT JOIN [ComponentSummaries] componentSummary ON
                            firstInstance.[OriginalComponentId] = componentSummary.[FirstComponentId] AND
                            secondInstance.[OriginalComponentId] = componentSummary.[SecondComponentId] 
                        LEFT JOIN (
                            SELECT DISTINCT [InstanceResultId]
                            FROM [InstancePropertyResults]
                            WHERE [Result] IN ({Result.Diff.Id}, {Result.SourceOnly.Id}, {Result.TargetOnly.Id})
                        ) AS propertyResult ON instanceResult.[Id] = propertyResult.[InstanceResultId]
                    WHERE
                        instanceResult.[ConfiguratorFileId] = @fileId", new { fileId });

                // Lists each property key found on either element of a pair for this file. The OR
                // join gathers keys from both sides, and DISTINCT removes repeats. For example, a
                // first element with keys {A, B} and a second with {B, C} produce rows A, B and C.
                // No values are interpolated here, so a plain verbatim string is enough.
                await connection.QueryAsync(
                    @"
                    INSERT INTO [ElementPropertyKeys]
                    SELECT DISTINCT
                        elementResult.[ConfiguratorFileId],
                        elementPair.[FirstElementId],
                        elementPair.[SecondElementId],
                        elementProperty.[Key] AS PropertyKey
                    FROM
                        [ElementPairs] elementPair
                        JOIN [ElementResults] elementResult ON elementPair.[Id] = elementResult.[ElementPairId]
                        JOIN [ElementProperties] elementProperty ON elementPair.[FirstElementId] = elementProperty.[ElementId] OR elementPair.[SecondElementId] = elementProperty.[ElementId]
                    WHERE
                        elementResult.[ConfiguratorFileId] = @fileId", new { fileId });

                // Same as the element key step, but for instance pairs and InstanceProperties.
                // Keys found on either instance are gathered once per pair.
                await connection.QueryAsync(
                    @"
                    INSERT INTO [InstancePropertyKeys]
                    SELECT DISTINCT
                        instanceResult.[ConfiguratorFileId],
                        instancePair.[FirstInstanceId],
                        instancePair.[SecondInstanceId],
                        instanceProperty.[Key] AS PropertyKey
                    FROM
                        [InstancePairs] instancePair
                        JOIN [InstanceResults] instanceResult ON instancePair.[Id] = instanceResult.[InstancePairId]
                        JOIN [InstanceProperties] instanceProperty ON instancePair.[FirstInstanceId] = instanceProperty.[InstanceId] OR instancePair.[SecondInstanceId] = instanceProperty.[InstanceId]
                    WHERE
                        instanceResult.[ConfiguratorFileId] = @fileId", new { fileId });
            }
        }

        /// <summary>
        /// Opens a fresh connection from _connectionString, begins a transaction and runs the full
        /// rebuild on that connection. If any statement throws, Commit is skipped and disposing the
        /// uncommitted SQLiteTransaction rolls it back. The file's previous summaries then remain
        /// as they were.
        /// </summary>
        public async Task CreateQueryModelInTransaction(Guid configuratorFileId)
        {
            SQLiteTransaction transaction;
            using (var connection = new SQLiteConnection(_connectionString))
            {
                // BeginTransaction needs an open connection, so Open must come first.
                connection.Open();
                using (transaction = connection.BeginTransaction())
                {
                    await CreateQueryModel(configuratorFileId, connection);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Returns null for a null value and otherwise parses the value as a Guid. Because the
        /// argument is dynamic, the Guid.Parse overload is chosen at run time, so the value must be
        /// text in a format Guid.Parse accepts. A malformed string throws FormatException.
        /// </summary>
        private Nullable<Guid> ParseNullableGuid(dynamic value)
        {
            return value != null ? Guid.Parse(value) : (Nullable<Guid>)null;
        }
    }
}
