/*
 * Defines a simple grouping logic for one value type, built from four stored logics (grouping,
 * comparing, and a sort for each model) and from user-facing parameters that map onto the logics'
 * user-editable parameters. The constructor checks the category and target type of each logic,
 * then checks the parameter mappings, and sets no property until all checks pass. It keeps only
 * the ids of the four logics; SimpleGroupingLogicService loads them again from the repository.
 */
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Share.Domain;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;

namespace LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;

public class SimpleGroupingLogic : Entity, IAggregateRoot
{
    private readonly List<SimpleGroupingLogicParameter> _parameters;

    public ValueType TargetType { get; private set; }

    public string DisplayName { get; private set; }

    public string Description { get; private set; }

    /// <summary>
    /// グルーピング用ロジックID
    /// </summary>
    public Guid GroupingLogicId { get; private set; }

    /// <summary>
    /// グルーピング比較用ロジックID
    /// </summary>
    public Guid GroupingComparingLogicId { get; private set; }

    /// <summary>
    /// ソート用ロジック(第一モデル)ID
    /// </summary>
    public Guid SortLogicIdForFirstModel { get; private set; }

    /// <summary>
    /// ソート用ロジック(第二モデル)ID
    /// </summary>
    public Guid SortLogicIdForSecondModel { get; private set; }

    public IReadOnlyCollection<SimpleGroupingLogicParameter> Parameters => _parameters;

    /// <summary>
    /// Every instance gets a fresh Id and an empty parameter list; the public constructor chains
    /// here through this().
    /// </summary>
    protected SimpleGroupingLogic()
    {
        Id = Guid.NewGuid();
        _parameters = new List<SimpleGroupingLogicParameter>();
    }

    public SimpleGroupingLogic(
        ValueType targetType,
        string displayName,
        string description,
        Logic groupingLogic,
        Logic groupingComparingLogic,
        Logic sortLogicForFirstModel,
        Logic sortLogicForSecondModel,
        IEnumerable<SimpleGroupingLogicParameter> parameters) : this()
    {
        // Both the grouping and the comparing logic must be of the Compare category, while both
        // sort logics must be of the Sort category, and all four must target the same value type.
        ValidateLogic(groupingLogic, targetType, LogicCategory.Compare, nameof(groupingLogic));
        ValidateLogic(groupingComparingLogic, targetType, LogicCategory.Compare, nameof(groupingComparingLogic));
        ValidateLogic(sortLogicForFirstModel, targetType, LogicCategory.Sort, nameof(sortLogicForFirstModel));
        ValidateLogic(sortLogicForSecondModel, targetType, LogicCategory.Sort, nameof(sortLogicForSecondModel));
        ValidateParameters(groupingLogic, groupingComparingLogic, sortLogicForFirstModel, sortLogicForSecondModel, parameters);

        TargetType = targetType;
        DisplayName = displayName;
        Description = description;
        GroupingLogicId = groupingLogic.Id;
        GroupingComparingLogicId = groupingComparingLogic.Id;
        SortLogicIdForFirstModel = sortLogicForFirstModel.Id;
        SortLogicIdForSecondModel = sortLogicForSecondModel.Id;
        _parameters.AddRange(parameters);
    }

    private void ValidateLogic(Logic logic, ValueType targetType, LogicCategory category, string logicName)
    {
        if (logic.Category != category || logic.TargetType != targetType)
        {
            throw new SettingDomainException("Incorrect logic setting: " + logicName);
        }
    }

    /// <summary>
    /// Enforces four rules: display names are distinct, each mapping names a user-editable
    /// parameter of the same name and value type on its logic, no logic parameter is mapped twice,
    /// and every user-editable parameter is mapped. For example, if the grouping logic has editable
    /// parameters a and b and the others have none, the mappings must cover a and b exactly once
    /// each.
    /// </summary>
    private void ValidateParameters(
        Logic groupingLogic,
        Logic groupingComparingLogic,
        Logic sortLogicForFirstModel,
        Logic sortLogicForSecondModel,
        IEnumerable<SimpleGroupingLogicParameter> parameters)
    {
        // 重複チェック
        if (parameters.Count() != parameters.Select(x => x.DisplayName).Distinct().Count())
        {
            throw new SettingDomainException("Parameter display name is duplicated");
        }

        // Every user-editable parameter starts as unmapped (false); ToDictionary throws if one
        // logic has two user-editable parameters with the same name.
        var toMappedParameterDictionary = (Logic logic) =>
            logic.Parameters.Where(x => x.UserEditable).ToDictionary(x => x.ParameterName, _ => false);

        // マッピング対象ロジックとパラメータ名をKeyにして、ロジック側のマッピング有無をフラグとして持つDictionary
        var flagDictionatry = new Dictionary<GroupingLogicType, Dictionary<string, bool>>()
        {
            { GroupingLogicType.Grouping, toMappedParameterDictionary(groupingLogic) },
            { GroupingLogicType.Compare, toMappedParameterDictionary(groupingComparingLogic) },
            { GroupingLogicType.SortForFirstModel, toMappedParameterDictionary(sortLogicForFirstModel) },
            { GroupingLogicType.SortForSecondModel, toMappedParameterDictionary(sortLogicForSecondModel) },
        };

        // Flattens each parameter into one pair per mapping target, so a parameter with no targets
        // adds nothing here.
        foreach ((var parameter, var target) in parameters.SelectMany(x => x.MappingTarget.Select(y => (x, y))))
        {
            var logic = target.TargetLogic switch
            {
                var t when t == GroupingLogicType.Grouping => groupingLogic,
                var t when t == GroupingLogicType.Compare => groupingComparingLogic,
                var t when t == GroupingLogicType.SortForFirstModel => sortLogicForFirstModel,
                var t when t == GroupingLogicType.SortForSecondModel => sortLogicForSecondModel,
                _ => throw new SettingDomainException("Invalid parameter map"),
            };

            // 設定したマッピング先のパラメータがロジックに実在するか
            if (logic.Parameters.Any(
                x => x.UserEditable
                    && x.ParameterName == target.ParameterName
                    && x.ValueType == parameter.ValueType)
                == false)
            {
                throw new SettingDomainException("Invalid parameter map");
            }

            // マッピング対象のパラメータが他設定で使われていないか
            if (flagDictionatry[target.TargetLogic][target.ParameterName])
            {
                throw new SettingDomainException("Parameter map is duplicated");
            }

            flagDictionatry[target.TargetLogic][target.ParameterName] = true;
        }

        // パラメータ側までまとめて設定されたか確認する
        if (flagDictionatry.Values.SelectMany(x => x.Values).Any(x => x == false))
        {
            throw new SettingDomainException("Unmapped parameter found");
        }
    }
}
