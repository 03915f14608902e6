// Stand-in for the Utf8Json package (JsonSerializer and StandardResolver), which no registry here
// serves. Only the members the code calls; the work is handed on to Newtonsoft.Json.
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Utf8Json
{
    /// <summary>
    /// Chooses how names and nulls are written.
    /// </summary>
    public interface IJsonFormatterResolver
    {
        JsonSerializerSettings Settings { get; }
    }

    public static class JsonSerializer
    {
        public static byte[] Serialize<T>(T value, IJsonFormatterResolver resolver)
        {
            return Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(value, resolver.Settings));
        }

        public static async Task SerializeAsync<T>(Stream stream, T value, IJsonFormatterResolver resolver)
        {
            var bytes = Serialize(value, resolver);
            await stream.WriteAsync(bytes, 0, bytes.Length);
        }

        /// <summary>
        /// Reads the stream to its end; the stream is left open.
        /// </summary>
        public static async Task<T> DeserializeAsync<T>(Stream stream, IJsonFormatterResolver resolver)
        {
            using var reader = new StreamReader(stream, Encoding.UTF8, true, 4096, leaveOpen: true);
            return JsonConvert.DeserializeObject<T>(await reader.ReadToEndAsync(), resolver.Settings);
        }
    }
}

namespace Utf8Json.Resolvers
{
    /// <summary>
    /// camelCase names; ExcludeNullCamelCase also leaves out null members.
    /// </summary>
    public sealed class StandardResolver : IJsonFormatterResolver
    {
        public static readonly IJsonFormatterResolver CamelCase = new StandardResolver(NullValueHandling.Include);
        public static readonly IJsonFormatterResolver ExcludeNullCamelCase = new StandardResolver(NullValueHandling.Ignore);

        public JsonSerializerSettings Settings { get; }

        private StandardResolver(NullValueHandling nullValueHandling)
        {
            Settings = new JsonSerializerSettings
            {
                ContractResolver = new DefaultContractResolver { NamingStrategy = new CamelCaseNamingStrategy() },
                NullValueHandling = nullValueHandling,
            };
        }
    }
}
