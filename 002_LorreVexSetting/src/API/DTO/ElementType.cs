/*
 * Serializable element type and its property definitions, with an optional property list.
 */
using Newtonsoft.Json;

namespace LorreVex.Setting.API.DTO;

public class ElementType
{
    public string Key { get; set; }
	public bool IsBrepAttributeType { get; set; }
    public string ResourceId { get; set; }
    public int Index { get; set; }

    /// <summary>
    /// With NullValueHandling.Ignore, a null list is left out of the JSON entirely instead of being
    /// written as null.
    /// </summary>
    [JsonProperty(NullValueHandling = NullValueHandling.Ignore)]
    public List<Property> Properties { get; set; }
}

public class Property
{
    public string Key { get; set; }
    public string ValueType { get; set; }
    public bool DependOnEnf { get; set; }
    public string Category { get; set; }
    public string ResourceId { get; set; }
    public string Description	 { get; set; }
    public int Index { get; set; }
}
