/*
 * Enumeration of the four logic roles that one simple grouping logic combines: grouping,
 * comparing, and sorting for the first and the second model, with ids 1 to 4.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

/// <summary>
/// グループ化ロジックタイプ
/// </summary>
public class GroupingLogicType : Enumeration
{
    protected GroupingLogicType(int id, string name)
        : base(id, name)
    {
    }

    public static GroupingLogicType Grouping = new GroupingLogicType(1, nameof(Grouping));

    public static GroupingLogicType Compare = new GroupingLogicType(2, nameof(Compare));

    public static GroupingLogicType SortForFirstModel = new GroupingLogicType(3, nameof(SortForFirstModel));

    public static GroupingLogicType SortForSecondModel = new GroupingLogicType(4, nameof(SortForSecondModel));
}
