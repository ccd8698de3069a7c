using System;
using System.Collections.Generic;
using System.Linq;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// Snapshot of an activation: from the persisted state when there is one, otherwise from the
    /// options alone, which give only the product and storage and no entitlement.
    /// </summary>
    public sealed class ActivationInfo
    {
        /// <summary>
        /// Without persisted state, Id, seat, dates and Entitlement stay null. Mode and
        /// ActivationMethod take their 0 members, Online and ActivationCode.
        /// </summary>
        internal ActivationInfo(ActivationOptions options, string localStorageId)
        {
            ProductId = options.ProductId;
            LocalStorageId = localStorageId;
            // The collections are empty rather than null, so callers can always enumerate them.
            Attributes = ArrayHelper.Empty<AttributeStateData>();
            Features = ArrayHelper.Empty<ActivationFeature>();
        }

        internal ActivationInfo(ActivationStateData state, string localStorageId, IDateTimeProvider dateTimeProvider)
        {
            Id = state.Id;
            Mode = state.Mode;
            ActivationMethod = state.ActivationMethod;
            LocalStorageId = localStorageId;
            ProductId = state.ProductId;
            SeatId = state.SeatId;
            SeatName = state.SeatName;
            Activated = state.Activated;
            LastLease = state.LastLease;
            LeaseExpiry = state.LeaseExpiry;
            // The status is worked out against the provider's current UTC time, not read as
            // stored.
            Entitlement = new EntitlementInfo(state.EntitlementId,
                state.GetCurrentEntitlementStatus(dateTimeProvider.UtcNow),
                state.EntitlementExpiryDate, state.EntitlementGracePeriodExpiry);
            // Both lists are copied, so later changes to the state do not show here. A null list
            // gives an empty one.
            Attributes = state.Attributes?.ToList() ?? new List<AttributeStateData>();
            Features = state.Features?.Select(f => new ActivationFeature(f)).ToList() ?? new List<ActivationFeature>();
        }

        public string Id { get; }
        public ActivationMode Mode { get; }
        public ActivationMethod ActivationMethod { get; }
        public string LocalStorageId { get; }
        public string ProductId { get; }
        public string SeatId { get; }
        public string SeatName { get; }
        public DateTimeOffset? Activated { get; }
        public DateTimeOffset? LastLease { get; }
        public DateTimeOffset? LeaseExpiry { get; }
        public EntitlementInfo Entitlement { get; }
        public IReadOnlyCollection<AttributeStateData> Attributes { get; }
        public IReadOnlyCollection<ActivationFeature> Features { get; }

        public sealed class EntitlementInfo
        {
            internal EntitlementInfo(string id, EntitlementStatus status, DateTimeOffset? entitlementExpiry,
                DateTimeOffset? gracePeriodExpiry)
            {
                Id = id;
                Status = status;
                EntitlementExpiry = entitlementExpiry;
                GracePeriodExpiry = gracePeriodExpiry;
            }

            public string Id { get; }
            /// <summary>
            /// Worked out at the time the info was built, so a lapsed expiry date reads as expired
            /// even when the stored status still says active.
            /// </summary>
            public EntitlementStatus Status { get; }
            public DateTimeOffset? EntitlementExpiry { get; }
            public DateTimeOffset? GracePeriodExpiry { get; }
        }
    }
}
