/*
 * Serializable key, type and value of one activation attribute; Value stays a string whatever Type
 * says, and Type is stored by its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Persistence.Models
{
    public sealed class AttributeStateData
    {
        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public AttributeType Type { get; set; }

        [JsonProperty("value", NullValueHandling = NullValueHandling.Ignore)]
        public string Value { get; set; }
    }
}
