/*
 * Resolves the four logics that a simple grouping logic refers to: each method reads one stored id
 * and loads that logic from the repository.
 */
using LorreVex.Setting.Domain.LogicAggregate;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

public class SimpleGroupingLogicService
{
    private readonly ILogicRepository _logicRepository;

    public SimpleGroupingLogicService(ILogicRepository logicRepository)
    {
        // A null repository fails at construction rather than on the first lookup.
        _logicRepository =  logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
    }

    /// <summary>
    /// Each call goes to the repository separately; nothing is cached between calls.
    /// </summary>
    public async Task<Logic> GroupingLogic(SimpleGroupingLogic simpleLogic)
    {
        return await _logicRepository.GetAsync(simpleLogic.GroupingLogicId);
    }

    public async Task<Logic> GroupingComparingLogic(SimpleGroupingLogic simpleLogic)
    {
        return await _logicRepository.GetAsync(simpleLogic.GroupingComparingLogicId);
    }

    public async Task<Logic> SortLogicForFirstModel(SimpleGroupingLogic simpleLogic)
    {
        return await _logicRepository.GetAsync(simpleLogic.SortLogicIdForFirstModel);
    }

    public async Task<Logic> SortLogicForSecondModel(SimpleGroupingLogic simpleLogic)
    {
        return await _logicRepository.GetAsync(simpleLogic.SortLogicIdForSecondModel);
    }
}
