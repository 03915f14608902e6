/*
 * Loads, for one configurator file id, its execution properties, its validation settings and both
 * linked CAD models, and combines them into a single Information object. Three queries run one
 * after another on the connection taken from DbConnectionWrapper, which is given the caller's
 * optional connection. Each query passes the Guid as uppercase text, so it only matches ids stored
 * in that form unless the columns compare text case-insensitively.
 */
using System;
using System.Threading.Tasks;
using System.Linq;
using Dapper;
using LorreVex.Report.API.DTO;
using LorreVex.Share.API.Queries;
using System.Data.Common;

namespace LorreVex.Report.API.Queries
{
    public partial class SqliteConfiguratorFileQueries : IConfiguratorFileQueries
    {
        /// <summary>
        ///   Holt die Referenzdaten
        /// </summary>
        /// <param name="configuratorFileId">Id der Konfiguratordatei mit den Metadaten</param>
        /// <param name="currentDbConnection">Optional: Bestehende DB-Verbindung</param>
        /// <returns>Die Daten</returns>
        public async Task<Information> GetInformation(Guid configuratorFileId, DbConnection currentDbConnection=null)
        {
            // The using declaration disposes the wrapper when the method ends, after all three
            // queries have finished.
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var connection = connectionMgr.Connection;

            // Dapper returns dynamic rows here, and each one is copied into an ExecutionProperty.
            // The query has no ORDER BY, so the list order is whatever SQLite returns. A file with
            // no properties gives an empty list, not null.
            var executionProperties = (await connection.QueryAsync(
                @"
                SELECT
                  executionProperty.[Key],
                  executionProperty.[Value]
                FROM
                  [ExecutionProperties] executionProperty
                WHERE
                  executionProperty.[ConfiguratorFileId] = @configuratorFileId",
                new {
                    configuratorFileId = configuratorFileId.ToString().ToUpper()
                })).Select(executionProperty => new ExecutionProperty {
                    Key = executionProperty.Key,
                    Value = executionProperty.Value
                }).ToList();

            // Settings come back sorted by their Order column, although that column is not part of
            // the result. As with the properties, no matching rows gives an empty list.
            var validationSettings = (await connection.QueryAsync(
                @"
                SELECT
                  validationSetting.[Key],
                  validationSetting.[Name],
                  validationSetting.[Value]
                FROM
                  [ValidationSettings] validationSetting
                WHERE
                  validationSetting.[ConfiguratorFileId] = @configuratorFileId
                ORDER BY validationSetting.[Order]",
                new {
                    configuratorFileId = configuratorFileId.ToString().ToUpper()
                })).Select(validationSetting => new ValidationSetting {
                    Key = validationSetting.Key,
                    Name = validationSetting.Name,
                    Value = validationSetting.Value
                }).ToList();

            // Both inner joins must succeed. If the file id is missing, or FirstModelId or
            // SecondModelId points to no Models row, no row is returned and First() throws
            // InvalidOperationException, even though the earlier queries already ran. Because
            // Models is joined twice, the aliases keep the two sets of columns apart.
            var configuratorFileResult = (await connection.QueryAsync(
                @"
                SELECT
                  firstModel.[CadFile] AS FirstCadFile,
                  firstModel.[CadId] AS FirstCadId,
                  firstModel.[CadSize] AS FirstCadSize,
                  firstModel.[CadVersion] AS FirstCadVersion,
                  firstModel.[ExecutedCadVersion] AS FirstExecutedCadVersion,
                  secondModel.[CadFile] AS SecondCadFile,
                  secondModel.[CadId] AS SecondCadId,
                  secondModel.[CadSize] AS SecondCadSize,
                  secondModel.[CadVersion] AS SecondCadVersion,
                  secondModel.[ExecutedCadVersion] AS SecondExecutedCadVersion
                FROM
                  [ConfiguratorFiles] configuratorFile
                  JOIN [Models] firstModel ON configuratorFile.[FirstModelId] = firstModel.[Id]
                  JOIN [Models] secondModel ON configuratorFile.[SecondModelId] = secondModel.[Id]
                WHERE
                  configuratorFile.[Id] = @configuratorFileId",
                new {
                    configuratorFileId = configuratorFileId.ToString().ToUpper()
                })).First();

            // The row is dynamic, so the values are converted to the ModelInfo property types at
            // run time. A type mismatch shows up only then, not at compile time.
            return new Information {
                FirstCadModel = new ModelInfo {
                    CadFile = configuratorFileResult.FirstCadFile,
                    CadId = configuratorFileResult.FirstCadId,
                    CadSize = configuratorFileResult.FirstCadSize,
                    CadVersion = configuratorFileResult.FirstCadVersion,
                    ExecutedCadVersion = configuratorFileResult.FirstExecutedCadVersion
                },
                SecondCadModel = new ModelInfo {
                    CadFile = configuratorFileResult.SecondCadFile,
                    CadId = configuratorFileResult.SecondCadId,
                    CadSize = configuratorFileResult.SecondCadSize,
                    CadVersion = configuratorFileResult.SecondCadVersion,
                    ExecutedCadVersion = configuratorFileResult.SecondExecutedCadVersion
                },
                ExecutionProperties = executionProperties,
                ValidationSettings = validationSettings
            };
        }
    }
}
