/*
 * Serializable record of an activation's entitlement, copied field by field from the API model by
 * ModelMapper; PersistentData uses this type for its offline activation entitlement. Every
 * property is written with NullValueHandling.Ignore, so unset values are left out of the JSON
 * instead of being stored as null, and a missing key reads back as null.
 */
using System;
using Newtonsoft.Json;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Persistence.Models
{
    public sealed class ActivationEntitlementData
    {
        [JsonProperty("customerName", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerName { get; set; }

        [JsonProperty("customerAccountRefId", NullValueHandling = NullValueHandling.Ignore)]
        public string CustomerAccountRefId { get; set; }

        [JsonProperty("orderRefId", NullValueHandling = NullValueHandling.Ignore)]
        public string OrderRefId { get; set; }

        [JsonProperty("offeringName", NullValueHandling = NullValueHandling.Ignore)]
        public string OfferingName { get; set; }

        [JsonProperty("sku", NullValueHandling = NullValueHandling.Ignore)]
        public string Sku { get; set; }

        [JsonProperty("productName", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductName { get; set; }

        /// <summary>
        /// Plan and the four interval properties reuse API types directly, so their JSON shape
        /// follows those types rather than anything declared here.
        /// </summary>
        [JsonProperty("plan", NullValueHandling = NullValueHandling.Ignore)]
        public PlanModel Plan { get; set; }

        [JsonProperty("gracePeriod", NullValueHandling = NullValueHandling.Ignore)]
        public Interval GracePeriod { get; set; }

        [JsonProperty("lingerPeriod", NullValueHandling = NullValueHandling.Ignore)]
        public Interval LingerPeriod { get; set; }

        [JsonProperty("leasePeriod", NullValueHandling = NullValueHandling.Ignore)]
        public Interval LeasePeriod { get; set; }

        [JsonProperty("offlineLeasePeriod", NullValueHandling = NullValueHandling.Ignore)]
        public Interval OfflineLeasePeriod { get; set; }

        /// <summary>
        /// Nullable so that an unknown maintenance flag stays distinct from false after a save and
        /// load round trip.
        /// </summary>
        [JsonProperty("hasMaintenance", NullValueHandling = NullValueHandling.Ignore)]
        public bool? HasMaintenance { get; set; }

        [JsonProperty("maintenanceExpiryDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? MaintenanceExpiryDate { get; set; }

        [JsonProperty("snapshotDate", NullValueHandling = NullValueHandling.Ignore)]
        public DateTimeOffset? SnapshotDate { get; set; }
    }
}
