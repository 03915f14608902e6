/*
 * Checks two application-layer rules directly, without the web services: how brep attribute
 * results compare their value lists, and that a cadvalidator preview run given an already
 * cancelled token ends in cancellation.
 */
using System.IO;
using LorreVex.Report.API.Application;
using LorreVex.Report.API.Application.PreviewData;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace LorreVex.Report.Tests
{
    /// <summary>
    /// Rules of the application layer: comparing preview results and cancelling the cadvalidator tool.
    /// </summary>
    public class ApplicationRuleTests
    {
        [Fact]
        public void Brep_attribute_results_compare_values_in_any_order_when_asked()
        {
            // Builds results that differ only in the first property's values, so any inequality
            // between two of them comes from the value list alone.
            static BrepAttrResult Result(params string[] values) => new BrepAttrResult
            {
                BrepAttrType = "color", PropertyKey = "rgb", ValueType = "string", Result = "source_only",
                FirstProperty = new BrepAttrResultProperty { Values = values.ToList() },
            };

            // Neither result has a second property.
            Assert.True(Result("red").DeepEquals(Result("red")));
            Assert.True(Result("red", "blue").DeepEquals(Result("blue", "red"), ignoreOrder: true));
            // Without ignoreOrder, the same two values in swapped order count as different.
            Assert.False(Result("red", "blue").DeepEquals(Result("blue", "red")));
        }

        [Fact]
        public async Task Cancelling_before_the_tool_starts_cancels_the_run()
        {
            var executor = new CadValidatorExecutor(new ServiceCollection().AddLogging().BuildServiceProvider());
            var folder = Directory.CreateTempSubdirectory("cvreport").FullName;

            // The token is created already cancelled, so the run is cancelled before the tool at
            // the stubs/cadvalidator path does any work; the output files are never read.
            var run = executor.UpdatePreview(Path.Combine(ServicesFixture.Root, "stubs", "cadvalidator"), folder, folder,
                Path.Combine(folder, "in.json"), Path.Combine(folder, "out.json"), new CancellationToken(true));

            // ThrowsAnyAsync also accepts derived types such as TaskCanceledException, so either
            // cancellation exception passes.
            await Assert.ThrowsAnyAsync<OperationCanceledException>(() => run);
            Directory.Delete(folder, true);
        }
    }
}
