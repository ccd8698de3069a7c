/*
 * Represents an activated seat with a usable entitlement whose lease has run out. Offline
 * activation is open again here. A successful lease refresh moves the seat to ActiveState, which
 * arms its own expiry timer. Persisted data updates trigger nothing, and there is no timer to
 * dispose.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States.Base;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.States
{
    internal sealed class LeaseExpiredState : ActivatedSeatWithActiveEntitlementState
    {
        public LeaseExpiredState(
            ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions,
            IPersistence persistence,
            IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver,
            Action<IActivationState> transitionToNewState)
            : base(ActivationState.LeaseExpired, apiClientFactory, activationOptions, persistence, dateTimeProvider, activationStateResolver, transitionToNewState)
        {
        }
        
        public LeaseExpiredState(BaseActivationState previousState)
            : base(ActivationState.LeaseExpired, previousState)
            
        {
        }

        public override async Task<string> GenerateOfflineActivationRequestToken(string activationCode, string seatName = null, string stateMetadata = null)
        {
            return await GenerateOfflineActivationRequestTokenInternal(activationCode, seatName, stateMetadata);
        }

        public override async Task<string> ActivateOffline(string offlineActivationResponseToken)
        {
            return await ActivateOfflineInternal(offlineActivationResponseToken);
        }

        protected override Task LeaseRefreshedCallback()
        {
            // ActiveState's constructor throws if persistence holds no lease expiry, so this step
            // relies on the refreshed lease already being saved.
            TransitionToNewState(new ActiveState(this));
            return Task.FromResult(0);
        }

        protected override Task ActivationStateUpdatedCallback(ActivationStateData previousState)
        {
            // Staying in this state after an update needs no action, so a completed task is
            // returned.
            return Task.FromResult(0);
        }

        public override void Dispose()
        {
        }
    }
}
