/*
 * Converts API response models into the persistence models that storage serializes. The two
 * top-level mappers return null for a null model and otherwise copy each property one to one. The
 * activation state mapper also maps its attribute and feature collections through the two item
 * mappers. Reference-type values such as Plan and the intervals are assigned, not copied, so the
 * result shares those objects with the API model.
 */
using System.Linq;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Persistence.Models
{
    internal static class ModelMapper
    {
        public static ActivationEntitlementData CreateActivationEntitlementDataFromApiModel(ActivationEntitlementModel model)
        {
            // Null in gives null out, so an absent entitlement maps to an absent persisted
            // entitlement.
            return model == null
                ? null
                : new ActivationEntitlementData
                {
                    CustomerName = model.CustomerName,
                    CustomerAccountRefId = model.CustomerAccountRefId,
                    OrderRefId = model.OrderRefId,
                    OfferingName = model.OfferingName,
                    Sku = model.Sku,
                    ProductName = model.ProductName,
                    Plan = model.Plan,
                    GracePeriod = model.GracePeriod,
                    LingerPeriod = model.LingerPeriod,
                    LeasePeriod = model.LeasePeriod,
                    OfflineLeasePeriod = model.OfflineLeasePeriod,
                    HasMaintenance = model.HasMaintenance,
                    MaintenanceExpiryDate = model.MaintenanceExpiryDate,
                    SnapshotDate = model.SnapshotDate
                };
        }

        public static ActivationStateData CreateActivationStateDataFromApiModel(ActivationStateModel model)
        {
            // Same null rule as the entitlement mapper; the nested collections are the only values
            // converted rather than assigned.
            return model == null
                ? null
                : new ActivationStateData
                {
                    Id = model.Id,
                    Mode = model.Mode,
                    ActivationMethod = model.ActivationMethod,
                    Username = model.Username,
                    LeaseExpiry = model.LeaseExpiry,
                    ProductId = model.ProductId,
                    EntitlementId = model.EntitlementId,
                    EntitlementExpiryDate = model.EntitlementExpiryDate,
                    EntitlementConcurrencyMode = model.EntitlementConcurrencyMode,
                    SeatId = model.SeatId,
                    SeatName = model.SeatName,
                    Activated = model.Activated,
                    LastLease = model.LastLease,
                    Attributes = model.Attributes?.Select(CreateAttributeStateDataFromApiModel).ToList(),
                    Features = model.Features?.Select(CreateFeatureStateDataFromApiModel).ToList(),
                    EntitlementGracePeriodExpiry = model.EntitlementGracePeriodExpiry,
                    EntitlementStatus = model.EntitlementStatus,
                    HasMaintenance = model.HasMaintenance,
                    MaintenanceExpiryDate =  model.MaintenanceExpiryDate
                };
        }

        /// <summary>
        /// Expects a non-null model: unlike the top-level mappers it has no null guard, so each
        /// element of the source features collection must be set.
        /// </summary>
        public static FeatureStateData CreateFeatureStateDataFromApiModel(FeatureStateModel model)
        {
            return new FeatureStateData
            {
                Key = model.Key,
                Type = model.Type,
                Active = model.Active,
                Available = model.Available,
                Total = model.Total
            };
        }

        /// <summary>
        /// Same precondition as the feature mapper: each attribute element passed in must be
        /// non-null.
        /// </summary>
        public static AttributeStateData CreateAttributeStateDataFromApiModel(AttributeStateModel model)
        {
            return new AttributeStateData
            {
                Key = model.Key,
                Type = model.Type,
                Value = model.Value
            };
        }
    }
}
