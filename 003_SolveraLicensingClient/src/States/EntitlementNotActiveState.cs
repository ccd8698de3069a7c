/*
 * Represents a seat that is still activated but whose entitlement is neither active nor in grace
 * period. Activation can be run again from here, either online or through the offline token pair.
 * Deactivate clears local persistence and falls back to NotActivatedState. Lease refreshes, online
 * or offline, throw. Updates to persisted activation data cause no action in this state.
 */
using System;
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
    internal sealed class EntitlementNotActiveState : ActivatedSeatState
    {
        public EntitlementNotActiveState(
            ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions,
            IPersistence persistence,
            IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver,
            Action<IActivationState> transitionToNewState)
            : base(ActivationState.EntitlementNotActive, apiClientFactory, activationOptions, persistence, dateTimeProvider, activationStateResolver, transitionToNewState)
        {
        }
        
        public EntitlementNotActiveState(BaseActivationState previousState)
            : base(ActivationState.EntitlementNotActive, previousState)
        {
        }

        public override async Task Activate(ActivationCredentialsModel activationCredentials, string seatName = null)
        {
            await ActivateInternal(activationCredentials, seatName);
        }

        public override async Task<string> GenerateOfflineActivationRequestToken(string activationCode, string seatName = null, string stateMetadata = null)
        {
            return await GenerateOfflineActivationRequestTokenInternal(activationCode, seatName, stateMetadata);
        }

        public override async Task<string> ActivateOffline(string offlineActivationResponseToken)
        {
            return await ActivateOfflineInternal(offlineActivationResponseToken);
        }

        public override async Task<ActivationOperationRes> Deactivate()
        {
            // Runs inside the base's LockAndExecute. The steps shown only clear local data and
            // switch state.
            return await LockAndExecute(async () =>
            {
                // Clearing comes first, so a failed clear throws before the transition and leaves
                // the state as it is. The new NotActivatedState then starts from empty
                // persistence.
                await Persistence.Clear();
                TransitionToNewState(new NotActivatedState(this));
                return ActivationOperationRes.Success();
            });
        }

        public override Task<ActivationOperationRes> RefreshLease()
        {
            // Thrown synchronously rather than through a task, since the method is not async.
            throw IllegalOperationException();
        }

        public override Task RefreshLeaseOffline(string offlineRefreshToken)
        {
            throw IllegalOperationException();
        }

        protected override Task ActivationStateUpdatedCallback(ActivationStateData previousState)
        {
            // Nothing is resynced in this state; an already completed task is returned.
            return Task.FromResult(0);
        }

        public override void Dispose()
        {
        }
    }
}
