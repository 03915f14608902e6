/*
 * Enumeration of the two grouping logic setting modes, Simple with id 1 and Advanced with id 2.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.GroupingSettingAggregate;

public class GroupingLogicSettingMode : Enumeration
{
    protected GroupingLogicSettingMode(int id, string name) : base(id, name)
    {
    }

    public static GroupingLogicSettingMode Simple = new(1, nameof(Simple));
    public static GroupingLogicSettingMode Advanced = new(2, nameof(Advanced));
}
