/*
 * Serializable snapshot of an activation's state, built from the API model by ModelMapper and held
 * in PersistentData.ActivationState. Enum values go through StringEnumConverter, so they are
 * stored by member name and renaming a member means values already saved under the old name no
 * longer match. Null properties are skipped on write and come back as null on read.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Persistence.Models
{
    public sealed class ActivationStateData
    {
        [JsonProperty("id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Mode and ActivationMethod are not nullable, so NullValueHandling.Ignore never drops
        /// them: they are always written, and a missing key on read leaves the enum's default
        /// value.
        /// </summary>
        [JsonProperty("mode", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActivationMode Mode { get; set; }

        [JsonProperty("activationMethod", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ActivationMethod ActivationMethod { get; set; }

        [JsonProperty("username", NullValueHandling = NullValueHandling.Ignore)]
        public string Username { get; set; }

        [JsonProperty("leaseExpiry", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? LeaseExpiry { get; set; }

        [JsonProperty("productId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductId { get; set; }

        [JsonProperty("entitlementId", NullValueHandling = NullValueHandling.Ignore)]
        public string EntitlementId { get; set; }

        [JsonProperty("entitlementExpiryDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? EntitlementExpiryDate { get; set; }

        /// <summary>
        /// Unlike Mode, this enum is nullable, so it is left out of the JSON when no concurrency
        /// mode is known.
        /// </summary>
        [JsonProperty("entitlementConcurrencyMode", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public ConcurrencyMode? EntitlementConcurrencyMode { get; set; }

        [JsonProperty("seatId", NullValueHandling = NullValueHandling.Ignore)]
        public string SeatId { get; set; }

        [JsonProperty("seatName", NullValueHandling = NullValueHandling.Ignore)]
        public string SeatName { get; set; }

        [JsonProperty("activated", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? Activated { get; set; }

        [JsonProperty("lastLease", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? LastLease { get; set; }

        /// <summary>
        /// Attributes and Features hold lists built by the mapper; a null collection on the API
        /// model stays null here rather than becoming empty.
        /// </summary>
        [JsonProperty("attributes", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<AttributeStateData> Attributes { get; set; }

        [JsonProperty("features", NullValueHandling = NullValueHandling.Ignore)]
        public ICollection<FeatureStateData> Features { get; set; }

        /// <summary>
        /// Expiry and activation times are DateTimeOffset, so the stored JSON keeps each time's
        /// offset along with it.
        /// </summary>
        [JsonProperty("entitlementGracePeriodExpiry", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? EntitlementGracePeriodExpiry { get; set; }

        [JsonProperty("entitlementStatus", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(StringEnumConverter))]
        public EntitlementStatus? EntitlementStatus { get; set; }

        [JsonProperty("hasMaintenance", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasMaintenance { get; set; }

        [JsonProperty("maintenanceExpiryDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? MaintenanceExpiryDate { get; set; }
    }
}
