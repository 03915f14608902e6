/*
 * Domain-level queries that aggregates need but cannot answer alone, because the answers require
 * repositories. It checks whether a setting or filter already exists for a draft and key, and
 * whether a logic parameter accepts a fixed value. It also turns a stored LogicSetting back into
 * ILogicSettingData and finds the simple grouping logic matching a set of logic ids. Factories
 * such as ComparingSetting.CreateNew use the existence checks to keep settings unique per draft
 * and key.
 */
using LorreVex.Setting.Domain.ComparingSettingAggregate;
using LorreVex.Setting.Domain.CategoryComparisonFilterAggregate;
using LorreVex.Setting.Domain.ElementExtractionSettingAggregate;
using LorreVex.Setting.Domain.ElementTypeSettingAggregate;
using LorreVex.Setting.Domain.Exceptions;
using LorreVex.Setting.Domain.GroupingSettingAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.MappingSettingAggregate;
using LorreVex.Setting.Domain.PropertyExtractionSettingAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Setting.Domain.Common;
using Logic = LorreVex.Setting.Domain.LogicAggregate.Logic;
using ElementTypeAggregate = LorreVex.Setting.Domain.ElementTypeAggregate;

namespace LorreVex.Setting.Domain.DomainService
{
    public class ConfigurationDomainService
    {
        private readonly IElementTypeSettingRepository _elementTypeSettingRepository;
        private readonly IMappingSettingRepository _mappingSettingRepository;
        private readonly IGroupingSettingRepository _groupingSettingRepository;
        private readonly IComparingSettingRepository _comparingSettingRepository;
        private readonly IElementExtractionSettingRepository _elementExtractionSettingRepository;
        private readonly IPropertyExtractionSettingRepository _propertyExtractionSettingRepository;
        private readonly ILogicRepository _logicRepository;
        private readonly ISimpleGroupingLogicRepository _simpleGroupingLogicRepository;

        private readonly ICategoryComparisonFilterRepository _categoryComparisonFilterRepository;

        public ConfigurationDomainService(IElementTypeSettingRepository elementTypeSettingRepository, IMappingSettingRepository mappingSettingRepository, IGroupingSettingRepository groupingSettingRepository, IComparingSettingRepository comparingSettingRepository, IElementExtractionSettingRepository elementExtractionSettingRepository, IPropertyExtractionSettingRepository propertyExtractionSettingRepository, ILogicRepository logicRepository, ISimpleGroupingLogicRepository simpleGroupingLogicRepository, ICategoryComparisonFilterRepository categoryComparisonFilterRepository)
        {
            // Every repository is required; a null argument fails construction with
            // ArgumentNullException.
            _elementTypeSettingRepository = elementTypeSettingRepository ?? throw new ArgumentNullException(nameof(elementTypeSettingRepository));
            _mappingSettingRepository = mappingSettingRepository ?? throw new ArgumentNullException(nameof(mappingSettingRepository));
            _groupingSettingRepository = groupingSettingRepository ?? throw new ArgumentNullException(nameof(groupingSettingRepository));
            _comparingSettingRepository = comparingSettingRepository ?? throw new ArgumentNullException(nameof(comparingSettingRepository));
            _elementExtractionSettingRepository = elementExtractionSettingRepository ?? throw new ArgumentNullException(nameof(elementExtractionSettingRepository));
            _propertyExtractionSettingRepository = propertyExtractionSettingRepository ?? throw new ArgumentNullException(nameof(propertyExtractionSettingRepository));

            _logicRepository = logicRepository ?? throw new ArgumentNullException(nameof(logicRepository));
            _simpleGroupingLogicRepository = simpleGroupingLogicRepository ?? throw new ArgumentNullException(nameof(simpleGroupingLogicRepository));
            _categoryComparisonFilterRepository = categoryComparisonFilterRepository ?? throw new ArgumentNullException(nameof(categoryComparisonFilterRepository));
        }

        /// <summary>
        /// Existence checks share one pattern: a repository Find by draft and key, returning true
        /// when the result is non-null. Property-level settings take a type key and a property key.
        /// Element type and element extraction settings use only the type key, and the category
        /// filter uses type key and category.
        /// </summary>
        public async Task<bool> IsElementTypeSettingExist(Guid draftId, string typeKey)
        {
            var setting = await _elementTypeSettingRepository.Find(draftId, typeKey);

            return setting != null;
        }

        public async Task<bool> IsMappingSettingExist(Guid draftId, string typeKey, string propertyKey)
        {
            var setting = await _mappingSettingRepository.Find(draftId, typeKey, propertyKey);

            return setting != null;
        }

        public async Task<bool> IsGroupingSettingExist(Guid draftId, string typeKey, string propertyKey)
        {
            var setting = await _groupingSettingRepository.Find(draftId, typeKey, propertyKey);

            return setting != null;
        }

        public async Task<bool> IsComparingSettingExist(Guid draftId, string typeKey, string propertyKey)
        {
            var setting = await _comparingSettingRepository.Find(draftId, typeKey, propertyKey);

            return setting != null;
        }

        public async Task<bool> IsElementExtractionSettingExist(Guid draftId, string typeKey)
        {
            var setting = await _elementExtractionSettingRepository.Find(draftId, typeKey);

            return setting != null;
        }

        public async Task<bool> IsPropertyExtractionSettingExist(Guid draftId, string typeKey, string propertyKey)
        {
            var setting = await _propertyExtractionSettingRepository.Find(draftId, typeKey, propertyKey);

            return setting != null;
        }

        public async Task<bool> IsCategoryComparisonFilterExist(Guid draftId, string typeKey, string category)
        {
            var setting = await _categoryComparisonFilterRepository.Find(draftId, typeKey, category);

            return setting != null;
        }

        /// <summary>
        /// True only when the setting has a logic id, that logic is found, and it declares a
        /// parameter with exactly this name whose type is FixedValue. A matching name with any
        /// other parameter type gives false.
        /// </summary>
        public async Task<bool> CanSetValue(LogicSetting logicSetting, string parameterName)
        {
            if (!logicSetting.LogicId.HasValue)
            {
                return false;
            }

            var logic = await _logicRepository.GetAsync(logicSetting.LogicId.Value);

            if (logic == null)
            {
                return false;
            }

            return logic.Parameters.Any(x => x.ParameterName == parameterName && x.ParameterType == ParameterType.FixedValue);
        }

        public async Task<ILogicSettingData> GetData(LogicSetting setting)
        {
            // Default settings are checked before raw ones. A raw setting returns its snippet with
            // no repository lookup.
            if (setting.IsDefault)
            {
                return new DefaultLogicSettingData();
            }

            if (setting.IsRaw)
            {
                return new AdvancedLogicSettingData(setting.RawSnippet);
            }

            // A missing LogicId becomes Guid.Empty here. When no logic is found for the id, a
            // SettingDomainException is thrown.
            var logic = await _logicRepository.GetAsync(setting.LogicId.GetValueOrDefault());

            if (logic == null)
            {
                throw new SettingDomainException("Logic not found");
            }

            // This LINQ query is deferred: setting.Parameters is read when the returned data
            // enumerates it, not at this point.
            var parameterValues = from x in setting.Parameters
                                  select new ParameterValueData(x.ParameterName, x.Value);

            return new LogicSettingData(logic, parameterValues);
        }

        /// <summary>
        /// Loads all simple grouping logics for the value type and returns the first whose four
        /// logic ids all match, or the default when none does. The repository call here is not
        /// awaited.
        /// </summary>
        public SimpleGroupingLogic FindSimpleGroupingLogic(
            ElementTypeAggregate.ValueType targetType,
            Guid groupingLogicId,
            Guid groupingComparingLogicId,
            Guid sortLogicIdForFirstModel,
            Guid sortLogicIdForSecondModel)
        {
            var logics = _simpleGroupingLogicRepository.GetByTargetValueType(targetType);

            return logics.FirstOrDefault(x =>
                x.GroupingLogicId == groupingLogicId &&
                x.GroupingComparingLogicId == groupingComparingLogicId &&
                x.SortLogicIdForFirstModel == sortLogicIdForFirstModel &&
                x.SortLogicIdForSecondModel == sortLogicIdForSecondModel);
        }
    }
}
