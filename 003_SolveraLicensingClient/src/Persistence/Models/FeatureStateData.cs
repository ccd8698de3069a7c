/*
 * Serializable counters for one feature of an activation, identified by Key, with the feature type
 * stored by its enum name.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Persistence.Models
{
    public sealed class FeatureStateData
    {
        [JsonProperty("key", NullValueHandling = NullValueHandling.Ignore)]
        public string Key { get; set; }

        [JsonProperty("type", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public FeatureType Type { get; set; }

        /// <summary>
        /// Active, Available and Total are nullable, so a feature with no counts omits them from
        /// the JSON rather than storing zero.
        /// </summary>
        [JsonProperty("active", NullValueHandling = NullValueHandling.Ignore)]
        public long? Active { get; set; }

        [JsonProperty("available", NullValueHandling = NullValueHandling.Ignore)]
        public long? Available { get; set; }

        [JsonProperty("total", NullValueHandling = NullValueHandling.Ignore)]
        public long? Total { get; set; }
    }
}
