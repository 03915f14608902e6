// Stand-in for the Jil JSON serializer (package Jil, namespace Jil), which no registry here
// serves. Only the members the code calls: JSON.Serialize and JSON.Deserialize<T>. The work is
// handed on to Newtonsoft.Json, set up to read back what it wrote the way Jil does: properties
// with private setters are filled and a non-public parameterless constructor is used.
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace Jil;

public static class JSON
{
    private static readonly JsonSerializerSettings Settings = new()
    {
        ConstructorHandling = ConstructorHandling.AllowNonPublicDefaultConstructor,
        ContractResolver = new PrivateSetterContractResolver(),
    };

    public static string Serialize<T>(T data) => JsonConvert.SerializeObject(data, Settings);

    public static T Deserialize<T>(string text) => JsonConvert.DeserializeObject<T>(text, Settings)!;

    private sealed class PrivateSetterContractResolver : DefaultContractResolver
    {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var property = base.CreateProperty(member, memberSerialization);
            if (!property.Writable && member is PropertyInfo info && info.GetSetMethod(true) != null)
                property.Writable = true;
            return property;
        }
    }
}
