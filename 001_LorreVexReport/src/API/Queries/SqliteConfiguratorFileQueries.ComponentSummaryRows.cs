/*
 * Folds flat query rows into one ComponentSummary per pair of compared components, each holding
 * lists of per-element-type, geometric-difference-type and B-rep-attribute-type counts. A row can
 * carry any mix of the three type columns, and each non-null one adds at most one child summary to
 * its pair. The caller supplies the pair dictionary and three key sets and must pass the same
 * instances for every row of a result, because they are what group the rows and drop repeated
 * types.
 */
using System.Data.SqlTypes;
using LorreVex.Report.API.DTO;
using LorreVex.Report.Domain.Type;
using LorreVex.Share.Domain;
using Dapper;
using Microsoft.Data.Sqlite;

namespace LorreVex.Report.API.Queries;

public partial class SqliteConfiguratorFileQueries: IConfiguratorFileQueries
{
  /// <summary>
  /// Mutates all four collections on every call, so calling it row by row with shared collections
  /// builds the grouped result incrementally.
  /// </summary>
  private void SetComponentSummary(dynamic item, Dictionary<string, ComponentSummary> summariesForPair,
                                                HashSet<string> typeSummaryKeys,
                                                HashSet<string> geomDiffTypeSummaryKeys,
                                                HashSet<string> brepAttrTypeSummaryKeys)
  {
    // Pair key is the two ids joined by a slash, for example ids 5 and 9 give "5/9".
    string pairIds = string.Format("{0}/{1}", item.FirstComponentId, item.SecondComponentId);
    ComponentSummary componentSummary;

    // Only the first row seen for a pair supplies the pair-level fields; later rows for that pair
    // add child summaries and their pair-level columns are ignored.
    if (summariesForPair.ContainsKey(pairIds))
      componentSummary = summariesForPair[pairIds];
    else
    {
      // Result arrives as an integer and is stored as the matching Enumeration name.
      componentSummary = new ComponentSummary
      {
        ConfiguratorFileId = item.ConfiguratorFileId,
        ComponentResultId = item.ComponentResultId,
        FirstComponentId = item.FirstComponentId,
        SecondComponentId = item.SecondComponentId,
        FirstComponentName = item.FirstComponentName,
        SecondComponentName = item.SecondComponentName,
        FirstComponentType = GetComponentType(item.FirstComponentType),
        SecondComponentType = GetComponentType(item.SecondComponentType),
        FirstComponentEnfId = item.FirstComponentEnfId,
        SecondComponentEnfId = item.SecondComponentEnfId,
        FirstComponentGeometryType = item.FirstComponentGeometryType,
        SecondComponentGeometryType = item.SecondComponentGeometryType,
        FirstComponentBoundingBox = item.FirstComponentBoundingBox,
        SecondComponentBoundingBox = item.SecondComponentBoundingBox,
        Result = Enumeration.FromValue<Result>((int) item.Result).Name,
        TypeSummaries = new List<TypeSummary>(),
        GeomDiffTypeSummaries = new List<GeomDiffTypeSummary>(),
        BrepAttrTypeSummaries = new List<BrepAttrTypeSummary>()
      };

      summariesForPair.Add(pairIds, componentSummary);
    }

    // Types
    if (item.ElementType != null)
    {
      // Prefixing the pair key keeps the same element type under different pairs apart, for
      // example "5/9/" followed by the type.
      string pairTypeIds = string.Format("{0}/{1}", pairIds, item.ElementType);
      if (!typeSummaryKeys.Contains(pairTypeIds))
      {        
        // Counts come from the first row with this key; later rows repeating it are skipped.
        var typeSummary = new TypeSummary
        {
          ElementType = item.ElementType,
          Same = (int) item.Same,
          Diff = (int) item.Diff,
          SourceOnly = (int) item.SourceOnly,
          TargetOnly = (int) item.TargetOnly
        };
    
        componentSummary.TypeSummaries.Add(typeSummary);
        typeSummaryKeys.Add(pairTypeIds);
      }
    }

    // Geometric Difference types
    if (item.GeomDiffType != null)
    {
      // Keyed the same way, so each pair lists each geometric-difference type once, with its count
      // taken from the GeomDiff column.
      string pairGeomDiffTypeId = string.Format("{0}/{1}", pairIds, item.GeomDiffType);
      if (!geomDiffTypeSummaryKeys.Contains(pairGeomDiffTypeId))
      {
        var geomDiffTypeSummary = new GeomDiffTypeSummary
        {
          GeomDiffType = item.GeomDiffType,
          Diff = (int) item.GeomDiff
        };
        componentSummary.GeomDiffTypeSummaries.Add(geomDiffTypeSummary);
        geomDiffTypeSummaryKeys.Add(pairGeomDiffTypeId);
      }
    }
    

    // A null attribute type means the row contributes nothing to this list.
    if (item.BrepAttrType != null)
    {
      string pairBrepAttrTypeId = string.Format("{0}/{1}", pairIds, item.BrepAttrType);
      if (!brepAttrTypeSummaryKeys.Contains(pairBrepAttrTypeId))
      {
        // Brep Attr Types
        var brepAttrTypeSummary = new BrepAttrTypeSummary
        {
          BrepAttrType = item.BrepAttrType,
          Same = (int) item.BrepAttrSame,
          Diff = (int) item.BrepAttrDiff,
          SourceOnly = (int) item.BrepAttrSourceOnly,
          TargetOnly = (int) item.BrepAttrTargetOnly
        };
        componentSummary.BrepAttrTypeSummaries.Add(brepAttrTypeSummary);
        brepAttrTypeSummaryKeys.Add(pairBrepAttrTypeId);  
      }
    }
  }
}
