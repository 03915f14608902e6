using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LorreVex.Share.Utils
{
    /// <summary>
    /// Helpers of the command-line batches.
    /// </summary>
    public static class BatchFuncs
    {
        private static readonly JsonSerializerSettings CacheJsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver(),
        };

        /// <summary>
        /// Lines the batch's caller reads (results and errors) go to standard output; trace lines
        /// (doLog) go to standard error, so they never mix with what is read.
        /// </summary>
        public static void WriteLog(string message, bool doLog)
        {
            (doLog ? Console.Error : Console.Out).WriteLine(message);
        }

        /// <summary>
        /// Writes a cache file: a script that assigns the data, as camelCase JSON, to the global
        /// named by the prefix, such as "CV_COMPONENT_SUMMARIES_CACHE=".
        /// </summary>
        public static async Task RunGetDataAndOutputJsonTask<T>(Task<T> getData, string outputPath, string prefix)
        {
            var data = await getData;
            var json = JsonConvert.SerializeObject(data, CacheJsonSettings);
            await File.WriteAllTextAsync(outputPath, prefix + json);
        }

        public static string GetCacheJsPath(string outputDir, string name)
        {
            return Path.Combine(outputDir, name + ".js");
        }
    }
}
