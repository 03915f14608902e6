/*
 * Aggregates what is compared between two models: each model's data, the pair and difference
 * results between them, and the type settings, execution properties and validation settings. It
 * only holds data and defines no behaviour of its own.
 */
using System.Collections.Generic;

using LorreVex.Report.Domain.Type;
using LorreVex.Share.Utils;

namespace LorreVex.Report.API.Application.PreviewData
{
    public class PreviewData
    {
        public string version { get; set; }
        public ModelData FirstModel { get; set; }
        public ModelData SecondModel { get; set; }
        public List<ComponentPair> ComponentPairs { get; set; }
        public List<ElementPair> ElementPairs { get; set; }
        public List<InstancePair> InstancePairs { get; set; }
        public List<GeomDiffResult> GeomDiffResults { get; set; }
        public List<BrepAttrResult> BrepAttrResults { get; set; }
        public List<GroupingResult> GroupingResults { get; set; }
        public List<ElementTypeSetting> ElementTypeSettings { get; set; }
        public List<ExecutionProperty> ExecutionProperties { get; set; }
        public List<ValidationSetting> ValidationSettings { get; set; }
    }
}
