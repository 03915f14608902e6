/*
 * Reads the geometry-difference type summaries stored for one configurator file, joined twice to
 * Components to get each side's name, type and EnfId, and folds the flat rows into one summary per
 * component pair. Each pair's entry carries the list of its per-type differences. The connection
 * comes from a wrapper built around the optional caller connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorreVex.Report.API.DTO;

using System.Data.Common;
using Dapper;
using LorreVex.Share.API.Queries;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        public async Task<IEnumerable<GeomDiffComponentSummary>> GetGeomDiffComponentSummaries(Guid configuratorFileId, DbConnection? currentDbConnection = null)
        {
            using DbConnectionWrapper connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var connection = connectionMgr.Connection;

            // The file id is sent as upper-case text, so SQLite's text comparison matches only
            // stored ids written in that same form.
            var result = await connection.QueryAsync<dynamic>(@"
                    SELECT
                      geomDiffTypeSummary.[ConfiguratorFileId] AS ConfiguratorFileId,
                      geomDiffTypeSummary.[FirstComponentId] AS FirstComponentId,
                      geomDiffTypeSummary.[SecondComponentId] AS SecondComponentId,
                      first.[Name] AS FirstComponentName,
                      second.[Name] AS SecondComponentName,
                      first.[Type] AS FirstComponentType,
                      second.[Type] AS SecondComponentType,
                      first.[EnfId] AS FirstComponentEnfId,
                      second.[EnfId] AS SecondComponentEnfId,
                      geomDiffTypeSummary.[GeomDiffType] AS GeomDiffType,
                      geomDiffTypeSummary.[Diff] AS GeomDiff
                    FROM
                      [GeomDiffTypeSummaries] geomDiffTypeSummary
                      JOIN [Components] first ON geomDiffTypeSummary.[FirstComponentId] = first.[Id]
                      JOIN [Components] second ON geomDiffTypeSummary.[SecondComponentId] = second.[Id]
                    WHERE
                      geomDiffTypeSummary.[ConfiguratorFileId] = @configuratorFileId", new { configuratorFileId = configuratorFileId.ToString().ToUpper() });

            List<GeomDiffComponentSummary> response = new List<GeomDiffComponentSummary>();

            // Example: rows (A,B,t1), (C,D,t2), (A,B,t3) give two entries: A-B holding t1 and t3,
            // and C-D holding t2.
            foreach (var res in result)
            {
                // A row whose GeomDiffType is null still produces or finds its pair's entry but
                // adds no type item, so a pair can end up with an empty list.
                var geomTypeSum = res.GeomDiffType == null ?
                null : new GeomDiffTypeSummary
                {
                    GeomDiffType = res.GeomDiffType,
                    Diff = (int)res.GeomDiff
                };

                //existing component on which to add geomTypeSum ?
                // Rows of one pair join its single entry wherever they arrive, also after rows of
                // another pair.
                var existingComposant = response.LastOrDefault(x => res.FirstComponentId == x.FirstComponentId && res.SecondComponentId == x.SecondComponentId);
                if (existingComposant != null)
                {
                    if (geomTypeSum != null)
                        existingComposant.GeomDiffTypeSummaries.Add(geomTypeSum);
                    continue;
                }
                
                // Names, types and EnfIds are taken only from the first row of each pair; later
                // rows contribute just their type summaries.
                var newCompoSummary = new GeomDiffComponentSummary
                {
                    ConfiguratorFileId = res.ConfiguratorFileId,

                    FirstComponentId = res.FirstComponentId,
                    SecondComponentId = res.SecondComponentId,
                    FirstComponentName = res.FirstComponentName,
                    SecondComponentName = res.SecondComponentName,
                    FirstComponentType = GetComponentType(res.FirstComponentType),
                    SecondComponentType = GetComponentType(res.SecondComponentType),
                    FirstComponentEnfId = res.FirstComponentEnfId,
                    SecondComponentEnfId = res.SecondComponentEnfId,

                    GeomDiffTypeSummaries = new List<GeomDiffTypeSummary>()
                };

                response.Add(newCompoSummary);

                // Last() here is the entry added just above, since nothing else is appended in
                // between.
                if (geomTypeSum != null)
                    response.Last().GeomDiffTypeSummaries.Add(geomTypeSum);
            }

            // Entries keep the order in which each pair first appears, which follows SQLite's row
            // order because the query has no ORDER BY; no matching rows give an empty list.
            return response;
        }
    }
}
