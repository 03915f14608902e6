/*
 * Flat record of a LogicSetting that uses enumeration ids in place of objects and fills only the
 * fields its mode needs.
 */
namespace LorreVex.Setting.Domain.Common;

public class LogicSettingSnapshot
{
    public int  Category   { get; private set; }
    public int  TargetType { get; private set; }
    public int  Mode       { get; private set; }

    public Guid? LogicId         { get; private set; }
    public List<ParameterValueSnapshot> Parameters { get; private set; }
    public string? RawSnippet    { get; private set; }

    private LogicSettingSnapshot()
    {
    }

    public LogicSettingSnapshot(LogicSetting setting)
    {
        Category = setting.Category.Id;
        TargetType = setting.TargetType.Id;
        // Defined logic is checked before raw snippet. In default mode LogicId, Parameters and
        // RawSnippet all stay null, and in raw mode Parameters stays null, as DeepEquals expects.
        if (setting.IsDefindLogic)
        {
            Mode       = LogicSettingMode.DefinedLogic.Id;
            LogicId    = setting.LogicId;
            Parameters = setting.Parameters.Select(x => new ParameterValueSnapshot(x)).ToList();
        }
        else if (setting.IsRaw)
        {
            Mode       = LogicSettingMode.RawSnippet.Id;
            RawSnippet = setting.RawSnippet;
        }
        else
        {
            Mode = LogicSettingMode.Default.Id;
        }
    }
}
