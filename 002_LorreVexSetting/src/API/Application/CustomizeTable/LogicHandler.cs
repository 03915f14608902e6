/*
 * Converts between the logic text in a customize table and stored logic settings, in both
 * directions. Parse loads the logics for a category and value type once per ReadingNote and caches
 * them there. It then tries each logic against the text, and falls back to a default setting or to
 * a raw advanced setting. Serialize turns a saved snapshot back into text, using the repository
 * only when the snapshot refers to a stored logic.
 */
using System.Text.RegularExpressions;
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.LogicAggregate;
using Microsoft.Extensions.Logging;

namespace LorreVex.Setting.API.Application.CustomizeTable;

public class LogicHandler
{
    private readonly ILogicRepository _logicRepository;
    private readonly ILogger<LogicHandler> _logger;

    public LogicHandler(ILogicRepository logicRepository, ILogger<LogicHandler> logger)
    {
        _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    /// <summary>
    /// Blank text with no tolerance gives the default setting. Blank text with a tolerance gives
    /// the cached default logic with only its Tolerance parameter overridden.
    /// </summary>
    public virtual async Task<ILogicSettingData> Parse(ReadingNote note, LogicCategory category, Domain.ElementTypeAggregate.ValueType targetType, string logicAsString, decimal? tolerance = default)
    {
        // Null means the note has not cached this category and type yet, so the repository is
        // queried once and the note keeps the result for later rows.
        IEnumerable<Logic> logics = note.GetLogics(category, targetType);
        if (logics == null)
        {
            logics = await _logicRepository.FindAsync(category, targetType);
            note.Note(logics, category, targetType);
        }

        if (string.IsNullOrWhiteSpace(logicAsString))
        {
            if (tolerance == null)
            {
                return new DefaultLogicSettingData();
            }
            else
            {
                var defaultLogic = note.GetDefaultLogic(category, targetType);
                if (defaultLogic == null)
                {
                    _logger.LogWarning("Default logic not found. (Category: {Category}, TargetType: {TargetType})", category, targetType.Name);
                    return new DefaultLogicSettingData();
                }

                var updateParameters = new List<ParameterValueData>();
                var toleranceParameter = defaultLogic.Parameters.FirstOrDefault(x => x.ParameterType == ParameterType.Tolerance);

                string toleranceValue = tolerance.Value.ToString();

                // ToString on the decimal is compared with the stored default as plain strings. A
                // tolerance of 0.5 against a stored "0.5" counts as unchanged and gives the
                // default setting.
                if (toleranceParameter == null || toleranceParameter.DefaultValue == toleranceValue)
                {
                    return new DefaultLogicSettingData();
                }

                updateParameters.Add(new ParameterValueData(toleranceParameter.ParameterName, toleranceValue));
                return new LogicSettingData(defaultLogic, updateParameters);
            }
        }
        else
        {
            // The first logic whose TryParse accepts the text wins, so the repository's order
            // settles any overlap.
            foreach (var logic in logics)
            {
                if (logic.TryParse(logicAsString, tolerance, out ILogicSettingData data))
                {
                    return data;
                }
            }

            // When no logic matches, each occurrence of the word "tolerance" becomes the tolerance
            // value, and the text is kept as an advanced raw setting.
            if (tolerance != null && logicAsString.Contains("tolerance"))
            {
                logicAsString = Regex.Replace(logicAsString, "tolerance", tolerance.ToString());
            }

            return new AdvancedLogicSettingData(logicAsString);
        }
    }

    public virtual async ValueTask<SerializedLogic> Serialize(Domain.Common.LogicSettingSnapshot snapshot, bool separateTolerance, bool forceSerializeDefaultLogic = false)
    {
        // A null snapshot or Default mode serializes to an empty result, and RawSnippet mode
        // returns the stored snippet without a lookup.
        if (snapshot == null || snapshot.Mode == LogicSettingMode.Default.Id)
        {
            return new SerializedLogic();
        }

        if (snapshot.Mode == LogicSettingMode.RawSnippet.Id)
        {
            return new SerializedLogic() { Logic = snapshot.RawSnippet };
        }

        var logic = await _logicRepository.GetAsync(snapshot.LogicId.GetValueOrDefault());

        return logic.Serialize(snapshot.Parameters.Select(x => (x.Name, x.Value)), separateTolerance, forceSerializeDefaultLogic);
    }
}
