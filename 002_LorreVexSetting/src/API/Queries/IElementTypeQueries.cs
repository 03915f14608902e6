/*
 * Reads element types, optionally on a connection the caller supplies.
 */
using LorreVex.Setting.API.DTO;
using System.Data.Common;

namespace LorreVex.Setting.API.Queries;

public interface IElementTypeQueries
{
    Task<IEnumerable<ElementType>> GetElementTypes(DbConnection? currentDbConnection = null);
}
