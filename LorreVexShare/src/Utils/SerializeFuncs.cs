using System.Collections.Generic;
using Newtonsoft.Json;

namespace LorreVex.Share.Utils
{
    /// <summary>
    /// The text form of the array columns: a JSON array, which writes doubles in the invariant culture so they read back exactly. The
    /// value converters write it and the queries read it back.
    /// </summary>
    public static class SerializeFuncs
    {
        public static List<string> StringArrayFrom(string value)
        {
            return string.IsNullOrEmpty(value) ? new List<string>() : JsonConvert.DeserializeObject<List<string>>(value);
        }

        public static List<double> DoubleArrayFrom(string value)
        {
            return string.IsNullOrEmpty(value) ? new List<double>() : JsonConvert.DeserializeObject<List<double>>(value);
        }

        internal static string StringArrayTo(IEnumerable<string> values)
        {
            return JsonConvert.SerializeObject(values);
        }

        internal static string DoubleArrayTo(IEnumerable<double> values)
        {
            return JsonConvert.SerializeObject(values);
        }
    }
}
