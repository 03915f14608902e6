/*
 * Declares read queries that return Snapshot records of the per-draft setting aggregates, selected
 * by draft id and a nullable revision. Find methods return one snapshot for an element type, plus
 * a property for mapping, grouping, comparing and property extraction settings. Search methods
 * return a collection for a whole draft or one element type. Every method accepts an optional
 * DbConnection that defaults to null, so a caller can supply a connection it already holds.
 */
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using Dapper;
using System.Data.Common;

namespace LorreVex.Setting.API.Queries
{
    public interface ISnapshotQueries
    {
        /// <summary>
        /// Element type and element extraction snapshots are found by elementType alone; the other
        /// four kinds also need a property string.
        /// </summary>
        Task<ElementTypeSetting.Snapshot> FindElementTypeSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);
        Task<MappingSetting.Snapshot> FindMappingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection currentDbConnection = null);
        Task<GroupingSetting.Snapshot> FindGroupingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection currentDbConnection = null);
        Task<ComparingSetting.Snapshot> FindComparingSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection currentDbConnection = null);
        Task<ElementExtractionSetting.Snapshot> FindElementExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);
        Task<PropertyExtractionSetting.Snapshot> FindPropertyExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, string property, DbConnection currentDbConnection = null);

        /// <summary>
        /// The Search overloads follow the Find keys. The two kinds found by element type alone are
        /// searched across a whole draft. The four kinds that also need a property are searched
        /// within one elementType.
        /// </summary>
        Task<IEnumerable<ElementTypeSetting.Snapshot>> SearchElementTypeSettingSnapshot(Guid draftId, int? revision, DbConnection currentDbConnection = null);
        Task<IEnumerable<MappingSetting.Snapshot>> SearchMappingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);
        Task<IEnumerable<GroupingSetting.Snapshot>> SearchGroupingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);
        Task<IEnumerable<ComparingSetting.Snapshot>> SearchComparingSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);
        Task<IEnumerable<ElementExtractionSetting.Snapshot>> SearchElementExtractionSettingSnapshot(Guid draftId, int? revision, DbConnection currentDbConnection = null);
        Task<IEnumerable<PropertyExtractionSetting.Snapshot>> SearchPropertyExtractionSettingSnapshot(Guid draftId, int? revision, string elementType, DbConnection currentDbConnection = null);

        /// <summary>
        /// Category comparison filters have no Find here; they can only be searched for a whole
        /// draft and revision.
        /// </summary>
        Task<IEnumerable<CategoryComparisonFilter.Snapshot>> SearchCategoryComparisonFilterSnapshot(Guid draftId, int? revision, DbConnection currentDbConnection = null);

        /// <summary>
        /// Unlike every other member here, this returns API.DTO.ComparingSetting objects rather
        /// than domain snapshots, for a draft and revision.
        /// </summary>
        Task<IEnumerable<API.DTO.ComparingSetting>> GetComparingSettings(Guid draftId, int? revision, DbConnection currentDbConnection = null);
    }
}
