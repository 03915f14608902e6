/*
 * Read-side query contract for a configurator file's comparison data. Most methods are keyed by a
 * configurator file id, and some are narrowed further by a pair of first and second ids or by a
 * type string. Every method except CreateQueryModelInTransaction takes an optional DbConnection
 * that defaults to null. Both preview command handlers call CreateQueryModel after saving, passing
 * the EF context's connection.
 */
using LorreVex.Report.API.Application;
using LorreVex.Report.API.DTO;
using DraftRevision = LorreVex.Report.API.DTO.DraftRevision;
using System.Data.Common;

namespace LorreVex.Report.API.Queries;

public interface IConfiguratorFileQueries
{
    Task<IEnumerable<TypeSummary>> GetElementTypeSummaries(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<CategorySummary>> GetCategorySummaries(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<ComponentSummary>> GetComponentSummaries(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<GeomDiffComponentSummary>> GetGeomDiffComponentSummaries(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Narrowed to one component pair, given as first and second component ids, and to one element
    /// type string.
    /// </summary>
    Task<IEnumerable<ElementSummary>> GetElementSummaries(
        Guid configuratorFileId,
        Guid firstComponentId,
        Guid secondComponentId,
        string elementType,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Narrowed to one component pair and filtered by a geometry-diff type string.
    /// </summary>
    Task<IEnumerable<GeomDiffResult>> GetGeomDiffResults(
        Guid configuratorFileId,
        Guid firstComponentId,
        Guid secondComponentId,
        string geomDiffType,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<BrepAttrResult>> GetBrepAttrResults(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<InstanceSummary>> GetInstanceSummaries(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<MappingResult>> GetComponentMappingResults(
        Guid configuratorFileId,
        Guid firstComponentId,
        Guid secondComponentId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Keyed by a single component id rather than by a configurator file id.
    /// </summary>
    Task<IEnumerable<Property>> GetComponentMappingProperties(
        Guid componentId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<MappingResult>> GetElementMappingResults(
        Guid configuratorFileId,
        Guid firstElementId,
        Guid secondElementId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<CompareResult>> GetCompareResults(
        Guid configuratorFileId,
        Guid firstElementId,
        Guid secondElementId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<InstanceCompareResult>> GetInstanceCompareResults(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// These two take a component id and an element id, not a configurator file id.
    /// </summary>
    Task<IEnumerable<Element>> GetElements(
        Guid componentId, DbConnection currentDbConnection = null);

    Task<IEnumerable<Property>> GetProperties(
        Guid elementId, DbConnection currentDbConnection = null);

    Task<DraftRevision> GetValidationDraftRevision(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Returns a plain string, the same type that the elementType parameters above and below take.
    /// </summary>
    Task<string> GetElementType(Guid elementId, DbConnection currentDbConnection = null);

    Task<IEnumerable<GroupingResultProperty>> GetGroupingResultProperties(
        Guid configuratorFileId,
        string elementType,
        Guid firstId,
        Guid secondId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<ElementTypeSetting>> GetElementTypeSettings(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<IEnumerable<IntegratedResult>> GetIntegratedResults(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    Task<Information> GetInformation(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Builds the query model for the file; called after the unit of work has saved.
    /// </summary>
    Task CreateQueryModel(
        Guid configuratorFileId,
        DbConnection currentDbConnection = null);

    /// <summary>
    /// Takes no connection argument, unlike every other member here.
    /// </summary>
    Task CreateQueryModelInTransaction(Guid configuratorFileId);
}
