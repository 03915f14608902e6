/*
 * Holds the state shared while one customize table is read. That state is the three target drafts,
 * the element types found so far keyed by key, and a cache of logics per category and value type.
 * LogicHandler.Parse fills the cache on first use and reads it back for later rows. The handlers
 * use FindProperty to resolve a row's type and property keys.
 */
using LorreVex.Setting.Domain.Common;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.DraftAggregate;
using LorreVex.Setting.Domain.ElementTypeAggregate;

namespace LorreVex.Setting.API.Application.CustomizeTable;
public class ReadingNote
{
    public Draft DraftForValidationSetting { get; private set; }
    public Draft DraftForFirstModelExtractionSetting { get; private set; }
    public Draft DraftForSecondModelExtractionSetting { get; private set; }

    public IReadOnlyDictionary<string, ElementType> ElementTypes => _elementTypes;
    private readonly Dictionary<string, ElementType> _elementTypes = new();
    /// <summary>
    /// For each category and value type, the cache stores the full logic list together with the
    /// first logic flagged as default, or null when none is.
    /// </summary>
    private readonly Dictionary<LogicCategory, Dictionary<Domain.ElementTypeAggregate.ValueType, (IEnumerable<Logic> logics, Logic defaultLogic)>> _logics = new();

    public ReadingNote(Draft validation, Draft extraction1, Draft extraction2)
    {
        DraftForValidationSetting = validation;
        DraftForFirstModelExtractionSetting = extraction1;
        DraftForSecondModelExtractionSetting = extraction2;
    }

    public void Note(ElementType type)
    {
        // A type with an already noted key replaces the earlier one.
        _elementTypes[type.Key.Value] = type;
    }

    public void Note(IEnumerable<Logic> logics, LogicCategory category, Domain.ElementTypeAggregate.ValueType targetType)
    {
        if (!_logics.ContainsKey(category))
        {
            _logics[category] = new();
        }

        // The default logic is chosen here once, so GetDefaultLogic needs no further search.
        _logics[category][targetType] = (logics, logics.FirstOrDefault(x => x.IsDefault));
    }

    public bool IsLogicsCached(LogicCategory category, Domain.ElementTypeAggregate.ValueType valueType)
        => _logics.ContainsKey(category) && _logics[category].ContainsKey(valueType);

    /// <summary>
    /// Both getters return null for an uncached pair, and Parse treats that null as the signal to
    /// load from the repository.
    /// </summary>
    public IEnumerable<Logic> GetLogics(LogicCategory category, Domain.ElementTypeAggregate.ValueType valueType) => this.IsLogicsCached(category, valueType) ? _logics[category][valueType].logics : null;
    public Logic GetDefaultLogic(LogicCategory category, Domain.ElementTypeAggregate.ValueType valueType) => this.IsLogicsCached(category, valueType) ? _logics[category][valueType].defaultLogic : null;

    /// <summary>
    /// Returns null when the type key is unknown or the type has no property with that key.
    /// </summary>
    public Property FindProperty(string typeKey, string propertyKey)
    {
        var elementType = ElementTypes.ContainsKey(typeKey) ? ElementTypes[typeKey] : null;
        if (elementType == null)
        {
            return null;
        }

        return elementType.Properties.FirstOrDefault(x => x.Key.Value == propertyKey);
    }
}
