/*
 * Models a named function with ordered parameters and converts it to and from a text form such as
 * "Fn(elem, 5, tolerance)". TryParse checks the function name, the argument count and each
 * parameter in Order sequence through LogicParameter.TryParse. Serialize builds the same text from
 * the parameters and optional supplied values, and can move the tolerance into its own field. Both
 * read the list filled by AddParameter and sort it by Order.
 */
using System.Text.RegularExpressions;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Share.Domain;

namespace LorreVex.Setting.Domain.LogicAggregate;

public class Logic : Entity, IAggregateRoot
{
    private List<LogicParameter> _parameters;

    public LogicCategory Category { get; private set; } = null!;
    public ValueType TargetType { get; private set; } = null!;
    public bool IsDefault { get; private set; }
    public bool IsInternal { get; private set; }
    public string DisplayName { get; private set; } = null!;
    public string FunctionName { get; private set; } = null!;
    public string? Description { get; private set; } = null!;
    public bool IsUserDefined { get; private set; }
    public string? UserDefinedFunctionBody { get; private set; }

    public IReadOnlyCollection<LogicParameter> Parameters => _parameters;

    /// <summary>
    /// Reached directly or through this(), so every instance gets a new Id and an empty parameter
    /// list before any other field is set.
    /// </summary>
    protected Logic()
    {
        Id = Guid.NewGuid();

        _parameters = new List<LogicParameter>();
    }

    protected Logic(LogicCategory category, ValueType targetType,
        string displayName, string functionName, string? description,
        bool isDefault, bool isInternal, bool isUserDefined, string? userDefinedFunctionBody)
        : this()
    {
        Category = category;
        TargetType = targetType;
        DisplayName = displayName;
        FunctionName = functionName;
        Description = description;
        IsUserDefined = isUserDefined;
        UserDefinedFunctionBody = userDefinedFunctionBody;

        IsDefault = isDefault;
        IsInternal = isInternal;
    }

    /// <summary>
    /// IsUserDefined is fixed to false and the body to null, so SetUserDefinedFunctionBody on the
    /// result always throws.
    /// </summary>
    public static Logic CreatePredefinedLogic(
        LogicCategory category,
        ValueType targetType,
        string displayName,
        string functionName,
        string? description,
        bool isDefault,
        bool isInternal)
    {
        return new Logic(category, targetType, displayName, functionName, description, isDefault, isInternal, false, null);
    }

    /// <summary>
    /// isUserDefined is passed through as given; if it is false, the result rejects a later body
    /// just like predefined logic.
    /// </summary>
    public static Logic CreateUserDefinedLogic(
        LogicCategory category,
        ValueType targetType,
        string displayName,
        string functionName,
        string? description,
        bool isUserDefined,
        string? userDefinedFunctionBody,
        bool isDefault,
        bool isInternal)
    {
        return new Logic(category, targetType, displayName, functionName, description, isDefault, isInternal, isUserDefined, userDefinedFunctionBody);
    }

    /// <summary>
    /// Repeated names or orders are not rejected; when two parameters share an Order, OrderBy keeps
    /// them in the order they were added.
    /// </summary>
    public void AddParameter(
        string displayName,
        string parameterName,
        ParameterType parameterType,
        ValueType valueType,
        bool userEditable,
        int order,
        string? defaultValue = null)
    {
        _parameters.Add(new LogicParameter(displayName, parameterName, parameterType, valueType, order, userEditable, defaultValue));
    }

    public void SetUserDefinedFunctionBody(string body)
    {
        if (!IsUserDefined)
        {
            throw new SettingDomainException("Predefined logic cannot set function body");
        }

        UserDefinedFunctionBody = body;
    }

    /// <summary>
    /// Returns false on any mismatch and leaves data null; the whole trimmed text must match, so a
    /// token with a minus sign or quote fails. Example: with Element, FixedValue and Tolerance at
    /// orders 1 to 3, "Fn(elem, 5, x)" gives three captures, and "5" passes only if the value type
    /// accepts it. The tolerance slot takes the tolerance argument or its default, not "x".
    /// </summary>
    public bool TryParse(string logic, decimal? tolerance, out ILogicSettingData? data)
    {
        data = null;

        // Argument tokens are word characters or dots, separated by spaces or commas; "Fn(a, 1.5)"
        // yields functionName "Fn" and captures "a" and "1.5". Tokens and separators are atomic
        // groups, so a text that does not match fails at once instead of backtracking through
        // every way of splitting a long token.
        const string regexPattern = @"^(?<functionName>[a-zA-Z_0-9?!]+)\s*\(\s*((?<parameter>(?>(\w|\.)+))(?>(\s|\,)*))*\)$";

        var regex = new Regex(regexPattern);

        var matches = regex.Matches(logic.Trim());

        if (!matches.Any())
        {
            return false;
        }

        var functionName = matches[0].Groups["functionName"].Value;
        var parameterValues = matches[0].Groups["parameter"].Captures.Select(x => x.Value).ToList();

        if (functionName != FunctionName)
        {
            return false;
        }

        if (parameterValues.Count != Parameters.Count)
        {
            return false;
        }

        var orderedParameters = Parameters.OrderBy(x => x.Order);

        var parameterValueDatas = new List<ParameterValueData>();

        for (var i = 0; i < parameterValues.Count; i++)
        {
            var parameter = orderedParameters.ElementAt(i);

            if (parameter.TryParse(parameterValues.ElementAt(i), tolerance, out var parameterValueData))
            {
                parameterValueDatas.Add(parameterValueData!);
            }
            else
            {
                return false;
            }
        }

        data = new LogicSettingData(this, parameterValueDatas);

        return true;
    }

    /// <summary>
    /// Parameters are written in Order. A FixedValue takes the supplied value of the same name,
    /// else its default. The tolerance slot writes "tolerance" when separateTolerance is set,
    /// otherwise the supplied or default value. Any other kind writes its variable name. Example:
    /// Element, a FixedValue (default "3", supplied "5") and Tolerance (default "0.1", supplied
    /// "0.2") give "Fn(elem, 5, tolerance)" with separateTolerance, or "Fn(elem, 5, 0.2)" without,
    /// and Tolerance is 0.2 in both cases.
    /// </summary>
    public SerializedLogic Serialize(
        IEnumerable<(string Name, string? Value)>? parameters = null,
        bool separateTolerance = false,
        bool forceSerializeDefaultLogic = false)
    {
        var serializedParameters = Parameters.OrderBy(x => x.Order)
            .Select(
                x =>
                {
                    if (x.ParameterType == ParameterType.Tolerance)
                    {
                        if (separateTolerance)
                        {
                            return x.Serialize();
                        }

                        var value = parameters?.FirstOrDefault(y => y.Name == x.ParameterName).Value;

                        return value ?? x.DefaultValue;
                    }

                    var parameterValue = parameters?.FirstOrDefault(y => y.Name == x.ParameterName).Value;
                    return x.ParameterType == ParameterType.FixedValue && parameterValue != null
                        ? parameterValue
                        : x.Serialize();
                });

        var serializedValue = $"{FunctionName}({string.Join(", ", serializedParameters)})";

        // Default logic serializes to empty text and description unless forceSerializeDefaultLogic
        // is set, but the tolerance below is filled in either way.
        var serializedLogic = new SerializedLogic
        {
            Logic = IsDefault && !forceSerializeDefaultLogic ? "" : serializedValue,
            Description = IsDefault && !forceSerializeDefaultLogic ? "" : Description,
        };

        var toleranceParameter = Parameters.FirstOrDefault(x => x.ParameterType == ParameterType.Tolerance);

        if (toleranceParameter != null)
        {
            var toleranceValue = parameters?.FirstOrDefault(y => y.Name == toleranceParameter.ParameterName).Value;

            // Tolerance is reported only when a supplied value differs from the default and parses
            // as decimal. A supplied "0.1" that equals a default "0.1" leaves it null, unless
            // forcing, which reports the parsed default.
            if (toleranceValue != null && toleranceParameter.DefaultValue != toleranceValue &&
                decimal.TryParse(toleranceValue, out var toleranceDecimalValue))
            {
                serializedLogic.Tolerance = toleranceDecimalValue;
            }
            else if (forceSerializeDefaultLogic &&
                     decimal.TryParse(toleranceParameter.DefaultValue, out var defaultToleranceValue))
            {
                serializedLogic.Tolerance = defaultToleranceValue;
            }
        }

        return serializedLogic;
    }

    /// <summary>
    /// A parameter counts as default when it is not user editable, or when no value of its name is
    /// supplied (the default tuple equals (null, null)), or when the supplied value equals its
    /// default.
    /// </summary>
    private bool AreAllParametersDefaultValue(
        IEnumerable<(string Name, string? Value)> values)
    {
        return Parameters.All(
            x =>
            {
                if (!x.UserEditable)
                {
                    return true;
                }

                var value = values.FirstOrDefault(y => y.Name == x.ParameterName);

                return value == (null, null) || x.DefaultValue == value.Value;
            });
    }
}
