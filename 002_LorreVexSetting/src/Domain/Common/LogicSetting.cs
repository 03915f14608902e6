/*
 * Holds one logic choice for a category and target type in one of three modes: default, a defined
 * logic with its parameter values, or a raw snippet. Each setter clears the fields of the other
 * modes, so at most one of LogicId and RawSnippet is set. MakeSnapshot records the current mode,
 * and FromSnapshot and ApplySnapshot rebuild state from it.
 */
using LorreVex.Setting.Domain.DraftAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;
using LorreVex.Setting.Domain.LogicAggregate;

namespace LorreVex.Setting.Domain.Common;

public class LogicSetting : Entity
{
    private readonly List<ParameterValue> _parameters;
    public LogicCategory Category { get; private set; }
    public ValueType     TargetType { get; private set; }
    public Guid?         LogicId { get; private set; }
    public string?       RawSnippet { get; private set; }

    public Guid                               DraftId { get; private set; }
    public IReadOnlyCollection<ParameterValue> Parameters => _parameters;

    protected LogicSetting()
    {
        _parameters = new List<ParameterValue>();
    }

    public LogicSetting(Guid tokenId, LogicCategory category, ValueType targetType) : this()
    {
        Category   = category;
        TargetType = targetType;
        DraftId    = tokenId;
    }

    #region Behavior
    /// <summary>
    /// An empty Guid counts as no logic, so a LogicId of either null or Guid.Empty gives default or
    /// raw mode.
    /// </summary>
    public bool IsDefault   => LogicId.GetValueOrDefault() == default && string.IsNullOrWhiteSpace(RawSnippet);
    public bool IsDefindLogic => LogicId.GetValueOrDefault() != default;
    public bool IsRaw       => !string.IsNullOrWhiteSpace(RawSnippet);
    
    public void SetDefault(Draft draft)
    {
        LogicId    = default;
        RawSnippet = null;
        _parameters.Clear();
    }
    
    /// <summary>
    /// Same reset as SetDefault, but without a draft argument.
    /// </summary>
    public void UndoDefault()
    {
        LogicId    = default;
        RawSnippet = null;
        _parameters.Clear();
    }

    public void SetLogic(Draft draft, Logic logic)
    {
        // The values are compared by reference, so the logic must carry the very same enumeration
        // instances, not just equal ids.
        if (!ReferenceEquals(logic.Category, Category) || !ReferenceEquals(logic.TargetType, TargetType))
            throw new SettingDomainException("Invalid logic");

        LogicId = logic.Id;
        _parameters.Clear();
        // Only user-editable parameters are kept. Each is built without a value, so it starts at
        // the parameter's DefaultValue.
        _parameters.AddRange(logic.Parameters
                                  .Where(x => x.UserEditable)
                                  .Select(x => new ParameterValue(this, x)));
        RawSnippet = null;
    }

    public void SetParameterValue(Draft draft, string parameterName, string value)
    {
        // An unknown name is ignored; a known one is validated by ParameterValue.SetValue, which
        // throws on a rejected value.
        Parameters
            .FirstOrDefault(x => x.ParameterName == parameterName)
            ?.SetValue(draft, value);
    }

    /// <summary>
    /// Returns null when the name is absent or the value is unset.
    /// </summary>
    public string? GetParameterValue(string parameterName)
        => Parameters.FirstOrDefault(y => y.ParameterName == parameterName)?.Value;
    
    public void SetRawSnippet(Draft draft, string snippet)
    {
        LogicId = default;
        _parameters.Clear();
        RawSnippet = snippet;
    }
    #endregion
    
    #region Snapshot
    public LogicSettingSnapshot MakeSnapshot() => new(this);

    public static LogicSetting FromSnapshot(Guid draftId, LogicSettingSnapshot snapshot)
    {
        var setting = new LogicSetting
        {
            DraftId    = draftId,
            Category   = Enumeration.FromValue<LogicCategory>(snapshot.Category),
            TargetType =  Enumeration.FromValue<ValueType>(snapshot.TargetType),
        };
        // Default mode, or any other id, leaves the setting with no logic, no snippet and no
        // parameters.
        if (snapshot.Mode == LogicSettingMode.RawSnippet.Id)
        {
            setting.RawSnippet = snapshot.RawSnippet;
        }
        else if (snapshot.Mode == LogicSettingMode.DefinedLogic.Id)
        {
            setting.LogicId = snapshot.LogicId;
            setting._parameters.AddRange(snapshot.Parameters.Select(x => ParameterValue.FromSnapshot(draftId, x)));
        }

        return setting;
    }

    /// <summary>
    /// Category and TargetType are not touched, and an unknown mode leaves the state unchanged.
    /// Rebuilt parameters take this setting's DraftId.
    /// </summary>
    public void ApplySnapshot(LogicSettingSnapshot snapshot)
    {
        if (snapshot.Mode == LogicSettingMode.Default.Id)
        {
            LogicId    = default;
            RawSnippet = null;
            _parameters.Clear();
        }
        else if (snapshot.Mode == LogicSettingMode.RawSnippet.Id)
        {
            LogicId = default;
            _parameters.Clear();
            RawSnippet = snapshot.RawSnippet;
        }
        else if (snapshot.Mode == LogicSettingMode.DefinedLogic.Id)
        {
            LogicId = snapshot.LogicId;
            _parameters.Clear();
            _parameters.AddRange(snapshot.Parameters.Select(x => ParameterValue.FromSnapshot(DraftId, x)));
            RawSnippet = null;
        }
    }
    #endregion
}
