/*
 * Carries one property key with its value type, the values from both compared elements, an enabled
 * flag and an optional logic snippet.
 */
using System.Text.Json;

namespace LorreVex.Report.API.Application
{
    public class PairElementsProperty
    {
        public string Key { get; set; } = default!;
        public string ValueType { get; set; } = default!;
        public string FirstValue { get; set; } = default!;
        public string SecondValue { get; set; } = default!;
        public bool IsEnabled { get; set; }
        public string? LogicSnippet { get; set; }
        
    }
}
