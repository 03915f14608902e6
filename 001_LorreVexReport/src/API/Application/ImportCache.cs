/*
 * Holds objects imported from two compared models so later steps can look them up by id without
 * reading the source again. Components and elements are kept per side and keyed by EnfId.
 * Instances are kept per side and keyed by AliasIndex. Each component pair is indexed twice, once
 * by the first model's EnfId and once by the second's. Callers fill the cache through the Cache
 * overloads. They then either peek with the Get methods, which leave entries in place, or claim
 * with the Pull methods, which remove entries so the same object is handed out only once.
 */
using LorreVex.Report.Domain.ComparableModel.ComponentAggregate;
using LorreVex.Report.Domain.ComparableModel.ElementAggregate;
using LorreVex.Report.Domain.ComparableModel.InstanceAggregate;
using LorreVex.Report.Domain.Mapping.ComponentPairAggregate;

namespace LorreVex.Report.API.Application
{
    public class ImportCache
    {
        /// <summary>
        /// Picks which dictionary of each pair a call uses. Every method tests only for First, so
        /// any other value, including an undefined cast, goes to the Second dictionaries.
        /// </summary>
        public enum ModelSide
        {
            First,
            Second,
        }

        private Dictionary<string, Component> _firstComponents = new Dictionary<string, Component>();
        private Dictionary<string, Component> _secondComponents = new Dictionary<string, Component>();
        private Dictionary<string, Element> _firstElements = new Dictionary<string, Element>();
        private Dictionary<string, Element> _secondElements = new Dictionary<string, Element>();
        private Dictionary<int, Instance> _firstInstances = new Dictionary<int, Instance>();
        private Dictionary<int, Instance> _secondInstances = new Dictionary<int, Instance>();
        private Dictionary<string, ComponentPair> _componentPairsByFirstEnfId = new Dictionary<string, ComponentPair>();
        private Dictionary<string, ComponentPair> _componentPairsBySecondEnfId = new Dictionary<string, ComponentPair>();

        /// <summary>
        /// Stores by indexer assignment, so caching a second component with an existing EnfId on
        /// the same side replaces the first without error. A null EnfId throws
        /// ArgumentNullException from the dictionary.
        /// </summary>
        public void Cache(Component component, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstComponents : _secondComponents;
            dictionary[component.EnfId] = component;
        }

        public void Cache(Element element, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstElements : _secondElements;
            dictionary[element.EnfId] = element;
        }

        public void Cache(Instance instance, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstInstances : _secondInstances;
            dictionary[instance.AliasIndex] = instance;
        }

        /// <summary>
        /// Registers one pair under both ids so it can be found from either model. The two indexes
        /// are written independently, so a later pair with the same first or second id overwrites
        /// only that index's entry.
        /// </summary>
        public void Cache(string firstEnfId, string secondEnfId, ComponentPair componentPair)
        {
            _componentPairsByFirstEnfId[firstEnfId] = componentPair;
            _componentPairsBySecondEnfId[secondEnfId] = componentPair;
        }

        public Component? GetCompnent(string enfId, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstComponents : _secondComponents;
            if (dictionary.TryGetValue(enfId, out var value))
            {
                return value;
            }
            return null;
        }

        public Element? GetElement(string enfId, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstElements : _secondElements;
            if (dictionary.TryGetValue(enfId, out var value))
            {
                return value;
            }
            return null;
        }

        public Instance? GetInstance(int aliasIndex, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstInstances : _secondInstances;
            if (dictionary.TryGetValue(aliasIndex, out var value))
            {
                return value;
            }
            return null;
        }

        public ComponentPair? GetComponentPair(string firstEnfId)
        {
            if (_componentPairsByFirstEnfId.TryGetValue(firstEnfId, out var value))
            {
                return value;
            }
            return null;
        }

        public ComponentPair? GetComponentPairBySecondEnfId(string secondEnfId)
        {
            if (_componentPairsBySecondEnfId.TryGetValue(secondEnfId, out var value))
            {
                return value;
            }
            return null;
        }

        /// <summary>
        /// Removes the entry as it returns it, so a second call with the same id returns null. Use
        /// GetCompnent to read without consuming.
        /// </summary>
        public Component? PullComponent(string enfId, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstComponents : _secondComponents;
            if (dictionary.Remove(enfId, out var value))
            {
                return value;
            }
            return null;
        }

        public Element? PullElement(string enfId, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstElements : _secondElements;
            if (dictionary.Remove(enfId, out var value))
            {
                return value;
            }
            return null;
        }
        public Instance? PullInstance(int aliasIndex, ModelSide side)
        {
            var dictionary = (side == ModelSide.First) ? _firstInstances : _secondInstances;
            if (dictionary.Remove(aliasIndex, out var value))
            {
                return value;
            }
            return null;
        }
    }
}
