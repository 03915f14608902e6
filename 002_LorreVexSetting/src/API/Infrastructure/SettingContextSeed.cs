/*
 * Fills an empty settings database from two JSON template files. Seed first reads
 * preset_logic.json into private DTOs, whose enumeration fields are mapped from display names by
 * the nested converters. It turns each entry into a Logic with its parameters and saves them. It
 * then reads simple_grouping_logic.json and builds each SimpleGroupingLogic from its parameters
 * and four core logics, which it finds among the saved Logic rows by function name, so the first
 * file must be loaded and saved before the second.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using LorreVex.Setting.API;
using LorreVex.Setting.Domain.ElementTypeAggregate;
using LorreVex.Setting.Domain.LogicAggregate;
using LorreVex.Setting.Domain.SimpleGroupingLogicAggregate;
using LorreVex.Setting.Infrastructure;
using LorreVex.Share.Domain;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using ValueType = LorreVex.Setting.Domain.ElementTypeAggregate.ValueType;
namespace LorreVex.Setting.API.Infrastructure
{
    public class SettingContextSeed
    {
        /// <summary>
        /// These converters are read-only: each turns a JSON string into an Enumeration instance by
        /// matching its display name. WriteJson throws, so the DTOs cannot be serialized back
        /// through them.
        /// </summary>
        private class LogicCategoryConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(LogicCategory);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // reader.Value is the raw token value, so a JSON null gives a null Value and
                // ToString throws. The category must be a string in the file.
                var str = reader.Value.ToString();
                return Enumeration.FromDisplayName<LogicCategory>(str);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }
        }
        private class ValueTypeConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ValueType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var str = reader.Value.ToString();
                return Enumeration.FromDisplayName<ValueType>(str);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }
        }
        private class ParameterTypeConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(ParameterType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var str = reader.Value.ToString();
                return Enumeration.FromDisplayName<ParameterType>(str);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }
        }
        private class GroupingLogicTypeConverter : JsonConverter
        {
            public override bool CanConvert(Type objectType)
            {
                return objectType == typeof(GroupingLogicType);
            }

            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                var str = reader.Value.ToString();
                // Only the first character is upper-cased before the lookup, so a file value "abc"
                // is looked up as "Abc". An empty string throws on str[0].
                str = char.ToUpper(str[0]) + str.Substring(1);
                return Enumeration.FromDisplayName<GroupingLogicType>(str);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                throw new NotImplementedException();
            }
        }
        /// <summary>
        /// Shape of one parameter entry in preset_logic.json. The attributes bind camelCase keys,
        /// and the enumeration-typed fields go through the converters above.
        /// </summary>
        private class PresetLogicParameter
        {
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("parameterName")]
            public string ParameterName { get; set; }
            [JsonProperty("defaultValue")]
            public string DefaultValue { get; set; }
            [JsonProperty("parameterType")]
            [JsonConverter(typeof(ParameterTypeConverter))]
            public ParameterType ParameterType { get; set; }
            [JsonProperty("valueType")]
            [JsonConverter(typeof(ValueTypeConverter))]
            public ValueType ValueType { get; set; }
            [JsonProperty("order")]
            public int Order { get; set; }
            [JsonProperty("isUserEditable")]
            public bool IsUserEditable { get; set; }
        }
        /// <summary>
        /// One entry of preset_logic.json, turned into a Logic by Seed. The parameters key must be
        /// present (it may be an empty list), since a missing key leaves Parameters null and the
        /// loop in Seed throws.
        /// </summary>
        private class PresetLogicElement
        {
            [JsonProperty("category")]
            [JsonConverter(typeof(LogicCategoryConverter))]
            public LogicCategory Category { get; set; }
            [JsonProperty("targetType")]
            [JsonConverter(typeof(ValueTypeConverter))]
            public ValueType TargetType { get; set; }
            [JsonProperty("functionName")]
            public string FunctionName { get; set; }
            [JsonProperty("isDefault")]
            public bool IsDefault { get; set; }
            [JsonProperty("isInternal")]
            public bool IsInternal { get; set; }
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("parameters")]
            public List<PresetLogicParameter> Parameters { get; set; }
        }
        /// <summary>
        /// One mapping target of a grouping parameter, passed unchanged to ParameterMappingTarget.
        /// The logicType string is capitalised by GroupingLogicTypeConverter before lookup.
        /// </summary>
        private class SimpleGroupingLogicElementParameterMappingTarget
        {
            [JsonProperty("logicType")]
            [JsonConverter(typeof(GroupingLogicTypeConverter))]
            public GroupingLogicType LogicType { get; set; }
            [JsonProperty("parameterName")]
            public string ParameterName { get; set; }
        }
        private class SimpleGroupingLogicElementParameter
        {
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("valueType")]
            [JsonConverter(typeof(ValueTypeConverter))]
            public ValueType ValueType { get; set; }
            [JsonProperty("displayOrder")]
            public int DisplayOrder { get; set; }
            [JsonProperty("defaultValue")]
            public string DefaultValue { get; set; }
            [JsonProperty("mappingTarget")]
            public List<SimpleGroupingLogicElementParameterMappingTarget> MappingTarget { get; set; }
        }
        /// <summary>
        /// Function names, not ids, of the four logics a simple grouping logic is built from. Seed
        /// resolves each name against the Logic rows saved from preset_logic.json.
        /// </summary>
        private class SimpleGroupingLogicCoreLogics
        {
            [JsonProperty("sortForFirstModel")]
            public string SortForFirstModel { get; set; }
            [JsonProperty("sortForSecondModel")]
            public string SortForSecondModel { get; set; }
            [JsonProperty("grouping")]
            public string Grouping { get; set; }
            [JsonProperty("compare")]
            public string Compare { get; set; }
        }
        /// <summary>
        /// One entry of simple_grouping_logic.json. Its TargetType also narrows the core-logic
        /// lookups to logics of the same target type.
        /// </summary>
        private class SimpleGroupingLogicElement
        {
            [JsonProperty("targetType")]
            [JsonConverter(typeof(ValueTypeConverter))]
            public ValueType TargetType { get; set; }
            [JsonProperty("displayName")]
            public string DisplayName { get; set; }
            [JsonProperty("description")]
            public string Description { get; set; }
            [JsonProperty("parameters")]
            public List<SimpleGroupingLogicElementParameter> Parameters { get; set; }
            [JsonProperty("coreLogics")]
            public SimpleGroupingLogicCoreLogics CoreLogics { get; set; }
        }

        /// <summary>
        /// templateDir must contain both preset_logic.json and simple_grouping_logic.json, or
        /// StreamReader throws. If the second file fails, the first file's logics are already
        /// saved, and the guard below then skips both files on later runs.
        /// </summary>
        public void Seed(SettingContext context, IServiceProvider services,
            IWebHostEnvironment env, string templateDir, ILogger<SettingContextSeed> logger = null)
        {
            // The guard checks Logics only, so if any logic exists the grouping logics are skipped
            // as well, even when none are stored.
            if (context.Logics.Any())
            {
                return;
            }
            // load preset_logic.json
            using (var fileReader = new System.IO.StreamReader(System.IO.Path.Combine(templateDir, "preset_logic.json"), System.Text.Encoding.GetEncoding("utf-8")))
            {
                var txt = fileReader.ReadToEnd();
                // Deserialized into the private DTOs so the converters map display-name strings to
                // Enumeration values before the domain factory is called.
                var presetLogicElements = JsonConvert.DeserializeObject<List<PresetLogicElement>>(txt);
                foreach (var elem in presetLogicElements)
                {
                    // CreatePredefinedLogic builds the Logic, then each parameter is attached
                    // through AddParameter in file order. The Order value is passed from the file
                    // rather than taken from the list position.
                    var logic = Logic.CreatePredefinedLogic(
                        elem.Category, elem.TargetType, elem.DisplayName, elem.FunctionName, elem.Description,
                        elem.IsDefault, elem.IsInternal);
                    foreach (var param in elem.Parameters)
                    {
                        logic.AddParameter(param.DisplayName, param.ParameterName,
                            param.ParameterType, param.ValueType, param.IsUserEditable, param.Order, param.DefaultValue);
                    }
                    context.Logics.Add(logic);
                }
                // Saving and blocking on Wait here writes all preset logics before the second
                // block queries context.Logics by function name. A failed save surfaces wrapped in
                // an AggregateException.
                context.SaveChangesAsync().Wait();
            }
            // load simple_grouping_logic.json
            using (var fileReader = new System.IO.StreamReader(System.IO.Path.Combine(templateDir, "simple_grouping_logic.json"), System.Text.Encoding.GetEncoding("utf-8")))
            {
                var txt = fileReader.ReadToEnd();
                var simpleGroupingLogicElements = JsonConvert.DeserializeObject<List<SimpleGroupingLogicElement>>(txt);
                foreach (var elem in simpleGroupingLogicElements)
                {
                    // Mapping targets and parameters are built bottom-up because
                    // SimpleGroupingLogicParameter takes its targets in its constructor. As with
                    // the preset parameters, a missing parameters or mappingTarget key leaves the
                    // list null and the loop throws.
                    var parameters = new List<SimpleGroupingLogicParameter>();
                    foreach (var param in elem.Parameters)
                    {
                        var mappingTargets = new List<ParameterMappingTarget>();
                        foreach (var mapping in param.MappingTarget)
                        {
                            mappingTargets.Add(new ParameterMappingTarget(
                                mapping.LogicType, mapping.ParameterName
                            ));
                        }
                        parameters.Add(new SimpleGroupingLogicParameter(
                            param.DisplayName, param.DefaultValue, param.DisplayOrder, param.ValueType, mappingTargets
                        ));
                    }
                    // Each core logic is matched on category, the entry's target type and function
                    // name. Grouping and compare both come from the Compare category, and the two
                    // sorts from Sort. First throws InvalidOperationException when nothing matches
                    // and takes the first row when several do.
                    var grouping = context.Logics.Where(b =>
                        b.Category == LogicCategory.Compare &&
                        b.TargetType == elem.TargetType &&
                        b.FunctionName == elem.CoreLogics.Grouping).First();
                    var compare = context.Logics.Where(b =>
                        b.Category == LogicCategory.Compare &&
                        b.TargetType == elem.TargetType &&
                        b.FunctionName == elem.CoreLogics.Compare).First();
                    var sortFirstModel = context.Logics.Where(b =>
                        b.Category == LogicCategory.Sort &&
                        b.TargetType == elem.TargetType &&
                        b.FunctionName == elem.CoreLogics.SortForFirstModel).First();
                    var sortSecondModel = context.Logics.Where(b =>
                        b.Category == LogicCategory.Sort &&
                        b.TargetType == elem.TargetType &&
                        b.FunctionName == elem.CoreLogics.SortForSecondModel).First();
                    var logic = new SimpleGroupingLogic(
                        elem.TargetType, elem.DisplayName, elem.Description, grouping, compare, sortFirstModel, sortSecondModel, parameters);
                    // Grouping logics are only added here and then written together by the single
                    // save after the loop.
                    context.SimpleGroupingLogics.Add(logic);
                }
                context.SaveChangesAsync().Wait();
            }
        }
    }
}
