/*
 * Modes of a LogicSetting. The ids 1, 2 and 3 are what LogicSettingSnapshot.Mode stores and what
 * FromSnapshot and ApplySnapshot branch on.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.Common;

public class LogicSettingMode : Enumeration
{
    public LogicSettingMode(int id, string name) : base(id, name)
    {
    }

    public static readonly LogicSettingMode Default = new(1, nameof(Default));
    public static readonly LogicSettingMode DefinedLogic = new(2, nameof(DefinedLogic));
    public static readonly LogicSettingMode RawSnippet = new(3, nameof(RawSnippet));
}
