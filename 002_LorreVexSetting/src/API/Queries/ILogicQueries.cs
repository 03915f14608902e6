/*
 * Reads logics by category, compare logics and simple grouping logics. Each query can run on a
 * database connection the caller supplies.
 */
using LorreVex.Setting.API.DTO;
using System.Data.Common;

namespace LorreVex.Setting.API.Queries;

public interface ILogicQueries
{
    Task<IEnumerable<Logic>> GetLogics(string category, DbConnection? currentDbConnection = null);

    Task<IEnumerable<CompareLogic>> GetCompareLogics(DbConnection? currentDbConnection = null);

    Task<IEnumerable<Logic>> GetSimpleGroupingLogics(DbConnection? currentDbConnection = null);
}
