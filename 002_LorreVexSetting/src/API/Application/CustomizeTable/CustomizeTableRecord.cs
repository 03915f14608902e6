/*
 * Each instance is one CSV row of the customize table, with CsvHelper binding every property to
 * the column named in its Name attribute. Rows that describe an element type and rows that
 * describe one of its properties share this shape, and the handlers read and fill different column
 * groups. Several columns pass through custom type converters. The nullable number columns default
 * to null, so an absent value stays distinct from zero.
 */
using System;
using CsvHelper.Configuration.Attributes;
using LorreVex.Setting.API.Application.CustomizeTable.TypeConverter;

namespace LorreVex.Setting.API.Application.CustomizeTable {
    public class CustomizeTableRecord {
        [Name("element_type")] public string ElementType { get; set; }
        /// <summary>
        /// ElementTypeHandler.Read treats a Property of "-" as a row with no property, meaning the
        /// row describes the element type itself.
        /// </summary>
        [Name("property"), TypeConverter(typeof(CustomizeTableHyphenEmptyConverter))] public string Property { get; set; }
        [Name("resource_id")] public string ResourceId { get; set; }
        [Name("category")] public string Category { get; set; }
        [Name("value_type")] public string ValueType { get; set; }

        /// <summary>
        /// GroupingSettingHandler writes 1 here when a grouping setting is enabled and, on import,
        /// treats any value above zero as enabled. Null, together with empty filter logic and
        /// tolerance columns, means the row has no grouping setting at all.
        /// </summary>
        [Name("mapping_filter"), Default(null), TypeConverter(typeof(CustomizeTableNullableIntConverter))]
        public int? MappingFilter { get; set; }

        [Name("mapping_weight")] public string MappingWeight { get; set; }
        /// <summary>
        /// Holds the display name of an ExecutionType enumeration entry; ElementTypeSettingHandler
        /// writes its Name and reads it back with FromDisplayName.
        /// </summary>
        [Name("execution_type"), TypeConverter(typeof(CustomizeTableExecutionTypeConverter))] public string ExecutionType { get; set; }
        [Name("supported"), Default(null)] public string Supported { get; set; }

        /// <summary>
        /// The tolerance columns are filled from the Tolerance of serialized grouping or comparing
        /// logic and are passed back to logic parsing on import.
        /// </summary>
        [Name("filter_grouping_tolerance"), Default(null), TypeConverter(typeof(CustomizeTableNullableDecimalConverter))]
        public decimal? FilterGroupingTolerance { get; set; }

        [Name("filter_compare_tolerance"), Default(null), TypeConverter(typeof(CustomizeTableNullableDecimalConverter))]
        public decimal? FilterCompareTolerance { get; set; }

        [Name("mapping_tolerance"), Default(null), TypeConverter(typeof(CustomizeTableNullableDecimalConverter))]
        public decimal? MappingTolerance { get; set; }

        [Name("compare_tolerance"), Default(null), TypeConverter(typeof(CustomizeTableNullableDecimalConverter))]
        public decimal? CompareTolerance { get; set; }

        [Name("filter_sort_logic_source")] public string FilterSortLogicSource { get; set; }
        [Name("filter_sort_logic_target")] public string FilterSortLogicTarget { get; set; }
        [Name("filter_grouping_logic")] public string FilterGroupingLogic { get; set; }
        [Name("filter_compare_logic")] public string FilterCompareLogic { get; set; }
        [Name("mapping_logic")] public string MappingLogic { get; set; }
        [Name("compare_logic")] public string CompareLogic { get; set; }
        [Name("compare_description")] public string CompareDescription { get; set; }

        /// <summary>
        /// The source columns belong to the first model and the target columns to the second, as
        /// chosen by ModelSide in ElementTypeExtractionSettingHandler.
        /// </summary>
        [Name("source_elements")] public string SourceElements { get; set; }
        [Name("source_property")] public string SourceProperty { get; set; }
        [Name("target_elements")] public string TargetElements { get; set; }
        [Name("target_property")] public string TargetProperty { get; set; }

        [Name("jama_eqv"), Default("")]
        public string JamaEqv { get; set; }

    }
}
