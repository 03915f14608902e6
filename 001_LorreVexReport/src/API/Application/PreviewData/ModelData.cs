/*
 * Bundles one model's info with its components, elements and instances, and compares two such
 * bundles deeply. DeepEquals checks the ModelInfo first, then each list in turn, and returns false
 * at the first mismatch. With ignoreOrder, each list is sorted with its own SortEx before a
 * positional SequenceEqual.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class ModelData
    {
        public ModelInfo Model { get; set; }
        public List<Component> Components { get; set; }
        public List<Element> Elements { get; set; }
        public List<Instance> Instances { get; set; }
    }

    public static class ModelDataExtensions
    {
        public static bool DeepEquals(this ModelData self, ModelData other, bool ignoreOrder = false)
        {
            if (!ModelInfoExtensions.DeepEquals(self.Model, other.Model))
            {
                return false;
            } 

            // The component comparer gets no flag. The element and instance comparers receive
            // ignoreOrder and pass it down to their nested lists.
            if (ignoreOrder 
                ? !self.Components.SortEx().SequenceEqual(other.Components.SortEx(), new ComponentEqualityComparer())
                : !self.Components.SequenceEqual(other.Components, new ComponentEqualityComparer()))
            {
                return false;
            }

            if (ignoreOrder 
                ? !self.Elements.SortEx().SequenceEqual(other.Elements.SortEx(), new ElementEqualityComparer(ignoreOrder))
                : !self.Elements.SequenceEqual(other.Elements, new ElementEqualityComparer(ignoreOrder)))
            {
                return false;
            }

            if (ignoreOrder 
                ? !self.Instances.SortEx().SequenceEqual(other.Instances.SortEx(), new InstanceEqualityComparer(ignoreOrder))
                : !self.Instances.SequenceEqual(other.Instances, new InstanceEqualityComparer(ignoreOrder)))
            {
                return false;
            }

            return true;
        }
    }
}
