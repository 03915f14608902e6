/*
 * Declares read queries for validation configuration summaries, for a draft chosen by master id
 * and an int version, and for parameter files, each accepting an optional existing DbConnection.
 */
using LorreVex.Setting.Domain.ParameterFileAggregate;
using Dapper;
using System.Data.Common;

namespace LorreVex.Setting.API.Queries
{
    public interface IValidationSettingQueries
    {
        Task<IEnumerable<API.DTO.ValidationConfigrationSummary>> GetValidationConfigrationSummaries(DbConnection currentDbConnection = null);

        Task<API.DTO.Draft> GetDraftOfSpecifiedVersion(Guid masterId, int version, DbConnection currentDbConnection = null);

        Task<IEnumerable<API.DTO.ParameterFile>> GetParameterFile(DbConnection currentDbConnection = null);
    }
}
