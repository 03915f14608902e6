using System.IO;

namespace LorreVex.Report.Tests
{
    internal static class TestData
    {
        /// <summary>
        /// Two models with three components each, elements, instances, component, element and
        /// instance pairs, a geometry and a brep attribute difference.
        /// </summary>
        public static string ConfiguratorPath => Path.Combine(AppContext.BaseDirectory, "Data", "configurator.json");
    }
}
