/*
 * Represents a client with no activation. The resolver picks this state when no activation is
 * recorded, and Deactivate in EntitlementNotActiveState falls back to it. Only the entry points
 * stay open: online activation, generating an offline request token and applying an offline
 * response token, all delegated to base logic. Deactivation, offline deactivation, both lease
 * refreshes, pulling remote state and reading the entitlement all throw the base's
 * illegal-operation exception.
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
    internal sealed class NotActivatedState : InitializedState
    {
        public NotActivatedState(
            ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions,
            IPersistence persistence,
            IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver,
            Action<IActivationState> transitionToNewState)
            : base(ActivationState.NotActivated, apiClientFactory, activationOptions, persistence, dateTimeProvider, activationStateResolver, transitionToNewState)
        {
        }
        
        public NotActivatedState(BaseActivationState previousState)
            : base(ActivationState.NotActivated, previousState)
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

        public override Task<ActivationOperationRes> Deactivate()
        {
            // These refusals throw synchronously, because the methods are not async.
            throw IllegalOperationException();
        }
        
        public override Task<string> DeactivateOffline()
        {
            throw IllegalOperationException();
        }

        public override Task<ActivationOperationRes> RefreshLease()
        {
            throw IllegalOperationException();
        }

        public override Task RefreshLeaseOffline(string offlineRefreshToken)
        {
            throw IllegalOperationException();
        }

        /// <summary>
        /// Without an activation there is no remote state to pull, so the call is refused.
        /// </summary>
        public override Task PullRemoteState()
        {
            throw IllegalOperationException();
        }
        
        public override Task<ActivationEntitlementData> GetActivationEntitlement()
        {
            throw IllegalOperationException();
        }

        protected override Task ActivationStateUpdatedCallback(ActivationStateData previousState)
        {
            // Updated persisted data causes no action in this state.
            return Task.FromResult(0);
        }
        
        public override void Dispose()
        {
        }
    }
}
