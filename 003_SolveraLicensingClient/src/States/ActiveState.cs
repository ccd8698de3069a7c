/*
 * Represents an activated seat whose lease is still valid and watches for that lease running out.
 * A one-shot timer is armed on construction, and again when the lease is refreshed or the
 * persisted lease expiry changes. When the timer fires, the persisted state is resolved again, and
 * this state either re-arms the timer or hands control to the resolved state. Each wait is capped
 * at one day, so long leases are rechecked daily. Offline activation calls are refused here.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States.Base;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.States
{
    internal sealed class ActiveState : ActivatedSeatWithActiveEntitlementState
    {
        /// <summary>
        /// Caps each wait so the state is resolved again at least daily. With three days left, the
        /// timer fires after one day and re-arms.
        /// </summary>
        private static readonly TimeSpan MaxTimerPeriod = TimeSpan.FromDays(1);

        /// <summary>
        /// Replaced rather than reused on each re-arm; the previous timer is disposed first.
        /// </summary>
        private Timer _leaseExpirationTimer;

        public ActiveState(
            ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions,
            IPersistence persistence,
            IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver,
            Action<IActivationState> transitionToNewState)
            : base(ActivationState.Active, apiClientFactory, activationOptions, persistence, dateTimeProvider,
                activationStateResolver, transitionToNewState)
        {
            // Throws InvalidOperationException from the constructor when the persisted state or
            // its lease expiry is missing, because GetExpirationTimeout needs both.
            InitializeExpirationTimer();
        }
        
        public ActiveState(BaseActivationState previousState)
            : base(ActivationState.Active, previousState)
        {
            InitializeExpirationTimer();
        }

        public override Task<string> GenerateOfflineActivationRequestToken(string activationCode, string seatName = null, string stateMetadata = null)
        {
            // Thrown synchronously, since the method is not async, so the caller sees the
            // exception before any task is returned.
            throw IllegalOperationException();
        }

        public override Task<string> ActivateOffline(string offlineActivationResponseToken)
        {
            throw IllegalOperationException();
        }

        protected override Task ActivationStateUpdatedCallback(ActivationStateData previousState)
        {
            SyncFeaturesFromPersistedState();
            
            // Only a changed lease expiry needs a new timer; other updates keep the current
            // schedule.
            if (Persistence.State.LeaseExpiry != previousState.LeaseExpiry)
            {
                InitializeExpirationTimer();
            }
            
            return Task.FromResult(0);
        }
        
        protected override Task LeaseRefreshedCallback()
        {
            InitializeExpirationTimer();
            return Task.FromResult(0);
        }

        private void InitializeExpirationTimer()
        {
            _leaseExpirationTimer?.Dispose();
            // InfiniteTimeSpan as the period makes the timer fire once; the callback re-arms it
            // when needed.
            _leaseExpirationTimer = new Timer(ExecuteExpirationCallbackIfLeaseExpired, null, GetExpirationTimeout(), System.Threading.Timeout.InfiniteTimeSpan);
        }

        private void ExecuteExpirationCallbackIfLeaseExpired(object state)
        {
            // Runs on a thread-pool thread. With no persisted state there is nothing to check, so
            // the timer is stopped without a transition.
            if (Persistence.State == null)
            {
                _leaseExpirationTimer?.Dispose();
                return;
            }

            var newActivationState = ActivationStateResolver.ResolveNewActivationState(Persistence.State, this);

            // Resolving to the same state means the lease has not expired yet, so the next wait is
            // computed from the same expiry.
            if (newActivationState.State == State)
            {
                _leaseExpirationTimer.Change(GetExpirationTimeout(), System.Threading.Timeout.InfiniteTimeSpan);
            }
            else
            {
                _leaseExpirationTimer?.Dispose();
                // The timer is disposed before the transition, so it cannot fire again for a state
                // that is no longer current.
                TransitionToNewState(newActivationState);
            }
        }

        private TimeSpan GetExpirationTimeout()
        {
            if (Persistence.State == null || Persistence.State.LeaseExpiry == null)
            {
                throw new InvalidOperationException("LeaseExpiry should never be null in active state");
            }

            var timeRemainingTillActivationExpires = Persistence.State.LeaseExpiry.Value - DateTimeProvider.UtcNow;
            
            // An expiry already in the past gives a zero delay, so the callback runs at once and
            // moves to the resolved state.
            if (timeRemainingTillActivationExpires < TimeSpan.Zero)
            {
                return TimeSpan.Zero;
            }

            return timeRemainingTillActivationExpires > MaxTimerPeriod
                ? MaxTimerPeriod
                : timeRemainingTillActivationExpires;
        }
        
        public override void Dispose()
        {
            _leaseExpirationTimer?.Dispose();
        }
    }
}
