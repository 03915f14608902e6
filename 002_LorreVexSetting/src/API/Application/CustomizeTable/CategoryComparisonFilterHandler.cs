using LorreVex.Setting.API.Queries;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;

namespace LorreVex.Setting.API.Application.CustomizeTable;

/// <summary>
/// Creates the category comparison filters of an imported validation setting: one enabled filter
/// for each category that the properties of a noted element type carry. The customize table has
/// no column for filters, so nothing is written back on export.
/// </summary>
public class CategoryComparisonFilterHandler
{
    private readonly ICategoryComparisonFilterRepository _repository;
    private readonly ISnapshotQueries _queries;

    public CategoryComparisonFilterHandler(ICategoryComparisonFilterRepository repository, ISnapshotQueries queries)
    {
        _repository = repository ?? throw new ArgumentNullException(nameof(repository));
        _queries = queries ?? throw new ArgumentNullException(nameof(queries));
    }

    public void ReadAndSave(ReadingNote note)
    {
        foreach (var (typeKey, type) in note.ElementTypes)
        {
            var categories = type.Properties.Select(x => x.Category).Where(x => !string.IsNullOrWhiteSpace(x)).Distinct();
            foreach (var category in categories)
            {
                _repository.Add(CategoryComparisonFilter.CreateNewOnImport(note.DraftForValidationSetting, typeKey, category, true));
            }
        }
    }

    public Task Write(WritingNote note)
    {
        return Task.CompletedTask;
    }
}
