/*
 * Reads every pairwise B-rep attribute result stored for one configurator file and turns each row
 * into a BrepAttrResult DTO. A single SQL query joins each result to its component pair, both
 * components and its two property rows. Dapper returns dynamic rows, and a LINQ projection maps
 * them field by field, decoding the list columns and the numeric result code.
 */
using System.Data.Common;
using Dapper;
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using LorreVex.Share.Domain;

namespace LorreVex.Report.API.Queries;

public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
{
    public async Task<IEnumerable<BrepAttrResult>> GetBrepAttrResults(Guid configuratorFileId,
        DbConnection? currentDbConnection = null)
    {
        // The wrapper is disposed when the method returns; Dapper buffers query rows by default,
        // so they are already read by then.
        using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
        var conn = connectionMgr.Connection;
        // Inner joins drop any result that lacks its pair, either component, or either property
        // row, so such results are never returned.
        const string sql = @"
                    SELECT
                      result.[Id] AS BrepAttrResultId,
                      result.[BrepAttrType],
                      result.[PropertyKey],
                      result.[ValueType],
                      result.[Result],
                      firstComponent.[EnfId] AS FirstComponentEnfId,
                      secondComponent.[EnfId] AS SecondComponentEnfId,
                      firstProperty.[Values] AS FirstPropertyValues,
                      firstProperty.[BoundingBox] AS FirstPropertyBoundingBox,
                      firstProperty.[RelatedEnfIds] AS FirstPropertyRelatedEnfIds,
                      secondProperty.[Values] AS SecondPropertyValues,
                      secondProperty.[BoundingBox] AS SecondPropertyBoundingBox,
                      secondProperty.[RelatedEnfIds] AS SecondPropertyRelatedEnfIds
                    FROM
                      [BrepAttrResults] result
                      JOIN [ComponentPairs] componentPair ON result.[OwnerComponentPairId] = componentPair.[Id]
                      JOIN [Components] firstComponent ON firstComponent.[Id] = componentPair.[FirstComponentId]
                      JOIN [Components] secondComponent ON secondComponent.[Id] = componentPair.[SecondComponentId]
                      JOIN [BrepAttrResultFirstProperties] firstProperty ON result.[Id] = firstProperty.[BrepAttrResultId]
                      JOIN [BrepAttrResultSecondProperties] secondProperty ON result.[Id] = secondProperty.[BrepAttrResultId]
                    WHERE
                      result.[ConfiguratorFileId] = @configuratorFileId
                    ";
        // The id is bound as upper-case hyphenated text (for example d3b0c4e2-… becomes
        // D3B0C4E2-…), so the match depends on ids being stored in that form. The Select is
        // deferred, so the mapping runs again each time the result is enumerated.
        return (await conn.QueryAsync(sql, new { configuratorFileId = configuratorFileId.ToString().ToUpper() }))
            .Select(x =>
            {
                var result = new BrepAttrResult();

                result.BrepAttrResultId = x.BrepAttrResultId;
                result.BrepAttrType = x.BrepAttrType;
                result.PropertyKey = x.PropertyKey;
                result.ValueType = x.ValueType;
                // The stored integer code is looked up as a Result enumeration value, and only its
                // name is kept.
                result.Result = Enumeration.FromValue<Domain.Type.Result>((int)x.Result).Name;
                result.FirstComponentEnfId = x.FirstComponentEnfId;
                result.SecondComponentEnfId = x.SecondComponentEnfId;

                // Values and RelatedEnfIds go through deserializeToStringList, while BoundingBox
                // is copied unchanged; the second property below follows the same pattern.
                result.FirstProperty = new BrepAttrResultProperty
                {
                    Values = deserializeToStringList(x.FirstPropertyValues),
                    BoundingBox = x.FirstPropertyBoundingBox,
                    RelatedEnfIds = deserializeToStringList(x.FirstPropertyRelatedEnfIds)
                };

                result.SecondProperty = new BrepAttrResultProperty
                {
                    Values = deserializeToStringList(x.SecondPropertyValues),
                    BoundingBox = x.SecondPropertyBoundingBox,
                    RelatedEnfIds = deserializeToStringList(x.SecondPropertyRelatedEnfIds)
                };

                return result;
            });
    }
}
