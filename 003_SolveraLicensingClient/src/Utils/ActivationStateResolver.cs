/*
 * Chooses the next state object from persisted activation data. The checks run in order: no
 * activation, an unusable entitlement, an expired lease, and otherwise active. The current state
 * is passed to the new state's constructor, and the clock comes from the injected provider so the
 * time checks can be controlled.
 */
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States;
using Solvera.Licensing.Client.States.Base;

namespace Solvera.Licensing.Client.Utils
{
    internal sealed class ActivationStateResolver : IActivationStateResolver
    {
        private readonly IDateTimeProvider _dateTimeProvider;
        
        public ActivationStateResolver(IDateTimeProvider dateTimeProvider)
        {
            _dateTimeProvider = dateTimeProvider;
        }

        public IActivationState ResolveNewActivationState(ActivationStateData newState, BaseActivationState currentState)
        {
            // Null data and a null Activated value both mean there is no activation.
            if (newState?.Activated == null)
            {
                return new NotActivatedState(currentState);
            }
            
            var entitlementStatus = newState.GetCurrentEntitlementStatus(_dateTimeProvider.UtcNow);
            
            // Only Active and GracePeriod keep the seat usable. For example, an expiry yesterday
            // with grace until tomorrow resolves to GracePeriod and passes this check.
            if (entitlementStatus is not Api.EntitlementStatus.Active and not Api.EntitlementStatus.GracePeriod)
            {
                return new EntitlementNotActiveState(currentState);
            }
            
            // An expiry equal to now counts as expired; a missing expiry does not.
            var hasLeaseExpired = newState.LeaseExpiry != null && newState.LeaseExpiry <= _dateTimeProvider.UtcNow;

            return hasLeaseExpired
                ? new LeaseExpiredState(currentState)
                : new ActiveState(currentState);
        }
    }
}
