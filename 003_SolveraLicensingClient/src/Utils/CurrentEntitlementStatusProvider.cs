/*
 * Works out an activation's entitlement status at a given time. Stored statuses other than Active,
 * GracePeriod or null are trusted as they are; those three are recomputed from the expiry dates.
 */
using System;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Persistence.Models;

namespace Solvera.Licensing.Client.Utils
{
    public static class CurrentEntitlementStatusProvider
    {
        /// <summary>
        /// A stored null status is recomputed as well; Expired or any other stored value is
        /// returned unchanged.
        /// </summary>
        public static EntitlementStatus GetCurrentEntitlementStatus(
            this ActivationStateData activationState,
            DateTimeOffset currentTime) =>
            // Active and GracePeriod statuses may be changed by time, so we need to check them once again
            activationState.EntitlementStatus is null or EntitlementStatus.Active or EntitlementStatus.GracePeriod
                ? ResolveStatusForCurrentTime(activationState, currentTime)
                : activationState.EntitlementStatus.Value;

        /// <summary>
        /// Checks the entitlement expiry first and then the grace period, each strictly after
        /// currentTime; a null date never qualifies. With an expiry yesterday and grace ending
        /// tomorrow, the result is GracePeriod.
        /// </summary>
        private static EntitlementStatus ResolveStatusForCurrentTime(ActivationStateData activationState,
            DateTimeOffset currentTime) =>
            activationState.EntitlementExpiryDate is not null && activationState.EntitlementExpiryDate > currentTime
                ? EntitlementStatus.Active
                : activationState.EntitlementGracePeriodExpiry is not null &&
                  activationState.EntitlementGracePeriodExpiry > currentTime
                    ? EntitlementStatus.GracePeriod
                    : EntitlementStatus.Expired;
    }
}
