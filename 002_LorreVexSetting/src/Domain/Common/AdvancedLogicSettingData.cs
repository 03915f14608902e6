/*
 * Applies raw-snippet mode: Apply hands the stored snippet to SetRawSnippet, which clears any
 * logic id and parameters.
 */
using LorreVex.Setting.Domain.DraftAggregate;

namespace LorreVex.Setting.Domain.Common;

public class AdvancedLogicSettingData : ILogicSettingData
{
    private readonly string _rawSnippet;

    public AdvancedLogicSettingData(string rawSnippet)
    {
        _rawSnippet = rawSnippet;
    }
    public void Apply(Draft draft, LogicSetting setting) => setting.SetRawSnippet(draft, _rawSnippet);
}
