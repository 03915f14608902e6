/*
 * Reads geometric-difference results for one configurator file from SQLite and turns each row into
 * a GeomDiffResult with first, second and common property parts. GetGeomDiffResults works in three
 * steps. It first decides from its arguments which optional WHERE fragments to keep. It then runs
 * one joined query through Dapper on the connection taken from DbConnectionWrapper. Finally it
 * projects the dynamic rows into DTOs, passing the serialized list columns through
 * deserializeToStringList and deserializeToDoubleList.
 */
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.IO.Compression;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        /// <summary>
        /// Passing Guid.Empty for both component ids returns results for every pair, and a null,
        /// empty or blank geomDiffType returns every type. For example, a call with fileId,
        /// Guid.Empty, Guid.Empty and "" keeps only the configurator-file condition.
        /// </summary>
        public async Task<IEnumerable<GeomDiffResult>> GetGeomDiffResults(Guid configuratorFileId,
            Guid firstComponentId,
            Guid secondComponentId,
            string geomDiffType,
            DbConnection? currentDbConnection = null)
        {
            // Each fragment starts with AND because it is appended after the mandatory file
            // condition. The pair filter matches an ordered pair, so swapping the first and second
            // ids looks up a different pair.
            string wherePairId = """
                AND componentPair.[FirstComponentId] = @firstComponentId
                AND componentPair.[SecondComponentId] = @secondComponentId
            """;
            string whereGeomDiffType = """AND result.[GeomDiffType] = @geomDiffType""";
            // Both ids empty means no pair filter at all, while exactly one empty id is rejected
            // rather than filtering on half a pair.
            if (firstComponentId == Guid.Empty && secondComponentId == Guid.Empty)
            {
                wherePairId = "";
            }
            else if (firstComponentId == Guid.Empty || secondComponentId == Guid.Empty)
            {
                // This throws before the wrapper is created or any query runs, so an invalid pair
                // never reaches the database.
                throw new Exception("Parameters firstComponentId or secondComponentId are invalid.");
            }
            // Whitespace-only input counts as missing, so "  " drops the type filter instead of
            // matching a blank type.
            if (string.IsNullOrWhiteSpace(geomDiffType))
            {
                whereGeomDiffType = "";
            }
            // The wrapper is disposed when this block ends, which happens before the caller
            // enumerates the returned sequence.
            using (DbConnectionWrapper connectionMgr = new(currentDbConnection))
            {
                DbConnection connection = connectionMgr.Connection;
                // Only the two fixed fragments are interpolated into the SQL; every
                // caller-supplied value goes through Dapper parameters. All joins are inner joins,
                // so a result is left out if its pair, either component, or any of its three
                // property rows is missing. Guid.ToString yields lowercase hex and ToUpper turns
                // it uppercase, so stored ids must be text in that uppercase form to match under
                // SQLite's default case-sensitive comparison.
                var queryResult = await connection.QueryAsync($"""
                    SELECT
                      result.[Id] AS GeomDiffResultId,
                      result.[GeomDiffType],
                      result.[GeomDiffId],
                      firstComponent.[EnfId] AS FirstComponentEnfId,
                      secondComponent.[EnfId] AS SecondComponentEnfId,
                      firstProperty.[Feature] AS firstPropertyFeature,
                      firstProperty.[MinDist] AS firstPropertyMinDist,
                      firstProperty.[MaxDist] AS firstPropertyMaxDist,
                      firstProperty.[MaxDistCod] AS firstPropertyMaxDistCod,
                      firstProperty.[MaxDistCodForDisplay] AS firstPropertyMaxDistCodForDisplay,
                      firstProperty.[LocalMMBox] AS firstPropertyLocalMMBox,
                      firstProperty.[RelatedEnfIds] AS firstPropertyRelatedEnfIds,
                      firstProperty.[RelatedCadIds] AS firstPropertyRelatedCadIds,
                      firstProperty.[DistancesToRelatedEnfId] AS firstPropertyDistancesToRelatedEnfId,
                      firstProperty.[FeatureNames] AS firstPropertyFeatureNames,
                      firstProperty.[NeighborFaceEnfIds] AS firstPropertyNeighborFaceEnfIds,
                      firstProperty.[NeighborEdgeEnfIds] AS firstPropertyNeighborEdgeEnfIds,
                      firstProperty.[RelevantVolumeEnfIds] AS firstPropertyRelevantVolumeEnfIds,
                      secondProperty.[Feature] AS secondPropertyFeature,
                      secondProperty.[MinDist] AS secondPropertyMinDist,
                      secondProperty.[MaxDist] AS secondPropertyMaxDist,
                      secondProperty.[MaxDistCod] AS secondPropertyMaxDistCod,
                      secondProperty.[MaxDistCodForDisplay] AS secondPropertyMaxDistCodForDisplay,
                      secondProperty.[LocalMMBox] AS secondPropertyLocalMMBox,
                      secondProperty.[RelatedEnfIds] AS secondPropertyRelatedEnfIds,
                      secondProperty.[RelatedCadIds] AS secondPropertyRelatedCadIds,
                      secondProperty.[DistancesToRelatedEnfId] AS secondPropertyDistancesToRelatedEnfId,
                      secondProperty.[FeatureNames] AS secondPropertyFeatureNames,
                      secondProperty.[NeighborFaceEnfIds] AS secondPropertyNeighborFaceEnfIds,
                      secondProperty.[NeighborEdgeEnfIds] AS secondPropertyNeighborEdgeEnfIds,
                      secondProperty.[RelevantVolumeEnfIds] AS secondPropertyRelevantVolumeEnfIds,
                      commonProperty.[PolygonInfo] AS commonPropertyPolygonInfo
                    FROM
                      [GeomDiffResults] result
                      JOIN [ComponentPairs] componentPair ON result.[OwnerComponentPairId] = componentPair.[Id]
                      JOIN [Components] firstComponent ON firstComponent.[Id] = componentPair.[FirstComponentId]
                      JOIN [Components] secondComponent ON secondComponent.[Id] = componentPair.[SecondComponentId]
                      JOIN [GeomDiffResultFirstProperties] firstProperty ON result.[Id] = firstProperty.[GeomDiffResultId]
                      JOIN [GeomDiffResultSecondProperties] secondProperty ON result.[Id] = secondProperty.[GeomDiffResultId]
                      JOIN [GeomDiffResultCommonProperties] commonProperty ON result.[Id] = commonProperty.[GeomDiffResultId]
                    WHERE
                      result.[ConfiguratorFileId] = @configuratorFileId
                      {wherePairId}
                      {whereGeomDiffType}
                    """,
                    new
                    {
                        configuratorFileId = configuratorFileId.ToString().ToUpper(),
                        firstComponentId = firstComponentId.ToString().ToUpper(),
                        secondComponentId = secondComponentId.ToString().ToUpper(),
                        geomDiffType = geomDiffType
                    }
                );
                // Select is deferred. The mapping and the deserialize calls run only when the
                // caller enumerates the result, after this method has returned, and they run again
                // on each new enumeration.
                return queryResult
                    .Select(x =>
                    {
                        // Rows are dynamic, so each member read here must match a column alias
                        // above exactly, and a mismatch is not caught at compile time. Scalar
                        // columns are copied as they come, while the list-valued columns pass
                        // through the deserialize helpers.
                        return new GeomDiffResult()
                        {
                            GeomDiffResultId = x.GeomDiffResultId,
                            GeomDiffType = x.GeomDiffType,
                            GeomDiffId = x.GeomDiffId,
                            FirstComponentEnfId = x.FirstComponentEnfId,
                            SecondComponentEnfId = x.SecondComponentEnfId,
                            FirstProperty = new()
                            {
                                Feature = x.firstPropertyFeature,
                                MinDist = x.firstPropertyMinDist,
                                MaxDist = x.firstPropertyMaxDist,
                                MaxDistCod = x.firstPropertyMaxDistCod,
                                MaxDistCodForDisplay = x.firstPropertyMaxDistCodForDisplay,
                                LocalMMBox = x.firstPropertyLocalMMBox,
                                RelatedEnfIds = deserializeToStringList(x.firstPropertyRelatedEnfIds),
                                RelatedCadIds = deserializeToStringList(x.firstPropertyRelatedCadIds),
                                DistancesToRelatedEnfId = deserializeToDoubleList(x.firstPropertyDistancesToRelatedEnfId),
                                FeatureNames = deserializeToStringList(x.firstPropertyFeatureNames),
                                NeighborFaceEnfIds = deserializeToStringList(x.firstPropertyNeighborFaceEnfIds),
                                NeighborEdgeEnfIds = deserializeToStringList(x.firstPropertyNeighborEdgeEnfIds),
                                RelevantVolumeEnfIds = deserializeToStringList(x.firstPropertyRelevantVolumeEnfIds)
                            },
                            SecondProperty = new()
                            {
                                Feature = x.secondPropertyFeature,
                                MinDist = x.secondPropertyMinDist,
                                MaxDist = x.secondPropertyMaxDist,
                                MaxDistCod = x.secondPropertyMaxDistCod,
                                MaxDistCodForDisplay = x.secondPropertyMaxDistCodForDisplay,
                                LocalMMBox = x.secondPropertyLocalMMBox,
                                RelatedEnfIds = deserializeToStringList(x.secondPropertyRelatedEnfIds),
                                RelatedCadIds = deserializeToStringList(x.secondPropertyRelatedCadIds),
                                DistancesToRelatedEnfId = deserializeToDoubleList(x.secondPropertyDistancesToRelatedEnfId),
                                FeatureNames = deserializeToStringList(x.secondPropertyFeatureNames),
                                NeighborFaceEnfIds = deserializeToStringList(x.secondPropertyNeighborFaceEnfIds),
                                NeighborEdgeEnfIds = deserializeToStringList(x.secondPropertyNeighborEdgeEnfIds),
                                RelevantVolumeEnfIds = deserializeToStringList(x.secondPropertyRelevantVolumeEnfIds)
                            },
                            CommonProperty = new()
                            {
                                PolygonInfo = x.commonPropertyPolygonInfo
                            }
                        };
                    });
            }
        }
    }
}
