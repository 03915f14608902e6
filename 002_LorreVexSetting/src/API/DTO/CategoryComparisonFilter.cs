/*
 * Flat, serializable copy of a category comparison filter, filled from the domain aggregate's
 * snapshot.
 */
using Snapshot = LorreVex.Setting.Domain.CategoryComparisonFilterAggregate.CategoryComparisonFilter.Snapshot;

namespace LorreVex.Setting.API.DTO;

public class CategoryComparisonFilter
{
	public string TypeKey { get; set; }
    public string Category { get; set; }
    public bool IsEnabled { get; set; }

    public CategoryComparisonFilter() { }

	public CategoryComparisonFilter(Snapshot snapshot)
    {
    	TypeKey = snapshot.TypeKey;
    	Category = snapshot.Category;
    	IsEnabled = snapshot.IsEnabled;
    }

    /// <summary>
    /// Takes a snapshot of the domain model and reuses the snapshot constructor, so both paths copy
    /// the same fields.
    /// </summary>
    public CategoryComparisonFilter(Domain.CategoryComparisonFilterAggregate.CategoryComparisonFilter domainModel)
        : this(domainModel.MakeSnapshot())
    { }
}
