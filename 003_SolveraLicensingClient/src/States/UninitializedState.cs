/*
 * Starting state of the client before storage is loaded. Its only working operation is Initialize,
 * which loads persistence, lets the resolver choose the first state from the stored data, and
 * passes control to it. Every other operation throws IllegalActivationOperationException carrying
 * the Uninitialized state. It holds nothing to release, so Dispose does nothing.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.States.Base;
using Solvera.Licensing.Client.Utils;
using System;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.States
{
    internal sealed class UninitializedState : BaseActivationState
    {
        /// <summary>
        /// Builds the first state from raw dependencies; the second constructor reuses the
        /// dependencies of an existing state.
        /// </summary>
        public UninitializedState(ILicensingApiClientFactory apiClientFactory, ActivationOptions activationOptions,
            IPersistence persistence, IDateTimeProvider dateTimeProvider, IActivationStateResolver activationStateResolver, Action<IActivationState> transitionToNewState)
            : base(ActivationState.Uninitialized, apiClientFactory, activationOptions, persistence, dateTimeProvider, activationStateResolver, transitionToNewState)
        {
        }

        public UninitializedState(BaseActivationState previousState)
            : base(ActivationState.Uninitialized, previousState)
        {
        }

        /// <summary>
        /// Unlike the operations of initialized states, this is not wrapped in LockAndExecute, so
        /// the activation lock is not taken during initialization.
        /// </summary>
        public override async Task Initialize()
        {
            await Persistence.Initialize();
            // This state is passed to the resolver as the current one.
            var newState = ActivationStateResolver.ResolveNewActivationState(Persistence.State, this);
            // The transition is unconditional here; whatever the resolver returns replaces this
            // state.
            TransitionToNewState(newState);
        }

        public override Task Activate(ActivationCredentialsModel activationCredentials, string seatName = null)
        {
            // Activation needs loaded storage, so it is refused until Initialize has run.
            throw IllegalOperationException();
        }

        public override Task<string> GenerateOfflineActivationRequestToken(string activationCode,
            string seatName = null, string stateMetadata = null)
        {
            throw IllegalOperationException();
        }

        public override Task<string> ActivateOffline(string offlineActivationResponseToken)
        {
            throw IllegalOperationException();
        }

        public override Task<ActivationOperationRes> Deactivate()
        {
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
        /// Both pulls are refused because there is no loaded state to compare against yet.
        /// </summary>
        public override Task PullRemoteState()
        {
            throw IllegalOperationException();
        }

        public override Task PullPersistedState()
        {
            throw IllegalOperationException();
        }

        public override Task<ActivationEntitlementData> GetActivationEntitlement()
        {
            throw IllegalOperationException();
        }

        public override void Dispose()
        {
        }
    }
}
