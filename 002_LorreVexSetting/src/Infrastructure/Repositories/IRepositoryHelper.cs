/*
 * Declares lookups that load full domain setting aggregates, not snapshots, by draft id and string
 * keys. Each returns a ValueTask and accepts an optional DbConnection defaulting to null, so a
 * caller can reuse a connection it already holds.
 */
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using Dapper;
using Microsoft.EntityFrameworkCore;
using System.Data.Common;

namespace LorreVex.Setting.Infrastructure.Repositories
{
    /// <summary>
    /// Unlike the domain repositories, this interface does not extend IRepository and offers only
    /// lookups, one per setting kind.
    /// </summary>
    public interface IRepositoryHelper
    {
        /// <summary>
        /// The key shapes match the domain repositories. Element type and element extraction
        /// settings need only typeKey, while mapping, grouping, comparing and property extraction
        /// settings need both typeKey and propertyKey.
        /// </summary>
        ValueTask<ElementTypeSetting> FindElementTypeSetting(Guid draftId, string typeKey, DbConnection currentDbConnection = null);
        ValueTask<MappingSetting> FindMappingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection currentDbConnection = null);
        ValueTask<GroupingSetting> FindGroupingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection currentDbConnection = null);
        ValueTask<ComparingSetting> FindComparingSetting(Guid draftId, string typeKey, string propertyKey, DbConnection currentDbConnection = null);
        ValueTask<ElementExtractionSetting> FindElementExtractionSetting(Guid draftId, string typeKey, DbConnection currentDbConnection = null);
        ValueTask<PropertyExtractionSetting> FindPropertyExtractionSetting(Guid draftId, string typeKey, string propertyKey, DbConnection currentDbConnection = null);
        /// <summary>
        /// Category comparison filters are found here only by uniqueKey, the second of the two Find
        /// overloads on ICategoryComparisonFilterRepository; the typeKey and category form has no
        /// counterpart here.
        /// </summary>
        ValueTask<CategoryComparisonFilter> FindCategoryComparisonFilter(Guid draftId, string uniqueKey, DbConnection currentDbConnection = null);
    }
}
