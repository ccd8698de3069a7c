/*
 * Base for every state reached after initialization. Initialize is refused, and reloading
 * persisted data is shared here. PullPersistedState reloads storage under the lock and stops when
 * Reload returns false. Otherwise the resolver picks the state for the reloaded data, and control
 * either passes to that state or stays here, in which case the subclass's
 * ActivationStateUpdatedCallback receives the data from before the reload.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;
using System;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.States.Base
{
    internal abstract class InitializedState : BaseActivationState
    {
        /// <summary>
        /// Uninitialized is not in this list, so building an initialized state with it throws
        /// ArgumentException.
        /// </summary>
        private static readonly ActivationState[] SupportedStates = new[]
        {
            ActivationState.NotActivated, ActivationState.Active, ActivationState.LeaseExpired,
            ActivationState.EntitlementNotActive
        };

        protected InitializedState(ActivationState activationState, ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions, IPersistence persistence, IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver, Action<IActivationState> transitionToNewState)
            : base(activationState, apiClientFactory, activationOptions, persistence, dateTimeProvider,
                activationStateResolver, transitionToNewState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        protected InitializedState(ActivationState activationState, BaseActivationState previousState)
            : base(activationState, previousState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        /// <summary>
        /// Initialization runs only in UninitializedState; every state built on this class refuses
        /// it.
        /// </summary>
        public sealed override Task Initialize()
        {
            throw IllegalOperationException();
        }

        public sealed override async Task PullPersistedState()
        {
            await LockAndExecute(async () =>
            {
                // Read before Reload replaces it, so the callback can compare the old data with
                // the reloaded data.
                var previousState = Persistence.State;

                if (!await Persistence.Reload())
                    return Task.FromResult(true);

                var newState = ActivationStateResolver.ResolveNewActivationState(Persistence.State, this);
                if (newState.State != State)
                {
                    // The update callback is skipped when control moves to a different state.
                    TransitionToNewState(newState);
                }
                else
                {
                    await ActivationStateUpdatedCallback(previousState);
                }

                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Receives the data from before the update; the updated data is in Persistence.State.
        /// </summary>
        protected abstract Task ActivationStateUpdatedCallback(ActivationStateData previousState);
    }
}
