/*
 * One property of an item: key, raw value, display value, value type and category, all as strings.
 */
using System;

namespace LorreVex.Report.API.DTO {
    public class Property {
        public string PropertyKey { get; set; }
        public string Value { get; set; }
        public string DisplayValue { get; set; }
        public string ValueType { get; set; }
        public string Category { get; set; }
    }
}
