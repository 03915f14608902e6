/*
 * Pairs a property key with an optional snippet of logic text.
 */
namespace LorreVex.Report.API.Application 
{
    public class LogicSnippet
    {
        public string PropertyKey { get; set; } = default!;

        public string? Snippet { get; set; }
    }
}
