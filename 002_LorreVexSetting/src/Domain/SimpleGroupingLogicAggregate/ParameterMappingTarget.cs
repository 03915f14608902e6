/*
 * Value object naming one parameter on one of the four grouping logic roles, so a simple grouping
 * parameter can feed it.
 */
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

/// <summary>
/// パラメータがマッピングされる実際のロジック
/// </summary>
public class ParameterMappingTarget : ValueObject
{
    /// <summary>
    /// マッピング対象のロジック
    /// </summary>
    public GroupingLogicType TargetLogic { get; private set; }

    /// <summary>
    /// マッピング対象カテゴリ上のパラメータ名
    /// </summary>
    public string ParameterName { get; private set; }

    protected ParameterMappingTarget()
    {
    }

    public ParameterMappingTarget(GroupingLogicType targetLogic, string parameterName)
    {
        TargetLogic = targetLogic;
        ParameterName = parameterName;
    }

    /// <summary>
    /// Equality and hashing use the role and then the parameter name.
    /// </summary>
    protected override IEnumerable<object> GetAtomicValues()
    {
        yield return TargetLogic;
        yield return ParameterName;
    }
}
