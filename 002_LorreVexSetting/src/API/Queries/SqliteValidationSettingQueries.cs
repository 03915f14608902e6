/*
 * Reads validation settings, drafts and installed parameter-file entries with Dapper and maps the
 * dynamic rows into DTOs. Each query gets its connection from a DbConnectionWrapper built around
 * the optional connection the caller passes in, and disposes the wrapper when the method returns.
 * The three methods are independent and can be called in any order.
 */
using LorreVex.Setting.API.DTO;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Share.API.Queries;
using Dapper;
using System.Data.Common;
using Draft = LorreVex.Setting.API.DTO.Draft;

namespace LorreVex.Setting.API.Queries
{
    public class SqliteValidationSettingQueries : IValidationSettingQueries
    {
        private string _connectionString = string.Empty;

        public SqliteValidationSettingQueries(string constr)
        {
            // A null, empty or whitespace-only string throws ArgumentException, so a constructed
            // instance always holds a non-blank string.
            _connectionString = string.IsNullOrWhiteSpace(constr) ? throw new ArgumentException(nameof(constr)) : constr;
        }

        /// <summary>
        /// 概略のモデル生成設定情報一覧を取得。
        /// </summary>
        public async Task<IEnumerable<DTO.ValidationConfigrationSummary>?> GetValidationConfigrationSummaries(DbConnection? currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var connection = connectionMgr.Connection;

            // SELECT * yields dynamic rows, so the column names must match the member names read
            // in the mapping below.
            var result = await connection.QueryAsync(
                "SELECT * FROM [ValidationConfigurations]"
            );

            // The Id columns are held as text and parsed with Guid.Parse, which throws on a
            // malformed value. A null CustomizeUtilityId stays null. Created is exposed as
            // ImportDate. An empty table gives an empty list, not null.
            return result.Select(r => new ValidationConfigrationSummary()
            {
                Id = Guid.Parse(r.Id),
                Name = r.Name,
                Comment = r.Comment,
                FirstModelCadId = r.FirstModelCadId,
                SecondModelCadId = r.SecondModelCadId,
                ValidationSettingId = Guid.Parse(r.ValidationSettingId),
                FirstModelExtractionSettingId = Guid.Parse(r.FirstModelExtractionSettingId),
                SecondModelExtractionSettingId = Guid.Parse(r.SecondModelExtractionSettingId),
                CustomizeUtilityId = r.CustomizeUtilityId != null ? Guid.Parse(r.CustomizeUtilityId) : null,
                ImportDate = r.Created,
            }).ToList();
        }

        /// <summary>
        /// ドラフトを取得。
        /// </summary>
        public async Task<DTO.Draft?> GetDraftOfSpecifiedVersion(Guid masterId, int version, DbConnection? currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var connection = connectionMgr.Connection;

            // Draftload
            var result = await connection.QueryAsync(
                @"
                    SELECT 
                      draft.[Id],
                      draft.[MasterId],
                      draft.[BaseVersion], 
                      draft.[Revision], 
                      draft.[State]
                    FROM 
                      [ValidationSettingVersions] version 
                      JOIN [Drafts] draft ON version.[DraftId] = draft.[Id]
                    WHERE 
                      version.[ValidationSettingMasterId] = @masterId
                      AND version.[Version] = @version",
                new
                {
                    masterId = masterId.ToString().ToUpper(),
                    version,
                });

            // When no version row matches the master and version, the caller gets null.
            if (result is null || !result.Any())
            {
                return null;
            }

            // Only the first matching row is used. The numeric columns are cast to int. State is
            // mapped through Enumeration.FromValue to its DraftState and returned as that entry's
            // Name.
            return new Draft()
            {
                Id = Guid.Parse(result.First().Id),
                MasterId = Guid.Parse(result.First().MasterId),
                BaseVersion = (int)result.First().BaseVersion,
                Revision = (int)result.First().Revision,
                State = Share.Domain.Enumeration.FromValue<DraftState>((int)result.First().State).Name,
            };
        }

        /// <summary>
        /// インストールされているパラメーターファイルを取得
        /// </summary>
        public async Task<IEnumerable<DTO.ParameterFile>?> GetParameterFile(DbConnection? currentDbConnection = null)
        {
            using var connectionMgr = new DbConnectionWrapper(currentDbConnection);
            var connection = connectionMgr.Connection;

            var result = await connection.QueryAsync(
                @"
                    SELECT 
                      parameterFile.[Section],
                      parameterFile.[Key],
                      parameterFile.[Value]
                    FROM 
                      [ParameterFiles] parameterFile"
            );

            // Unlike the summary query, an empty ParameterFiles table returns null instead of an
            // empty list.
            if (result is null || !result.Any())
            {
                return null;
            }

            // Each row becomes one Section/Key/Value entry in table order, and no grouping by
            // Section is done.
            return result.Select(r => new ParameterFile()
            {
                Section = r.Section,
                Key = r.Key,
                Value = r.Value,
            }).ToList();
        }
    }
}
