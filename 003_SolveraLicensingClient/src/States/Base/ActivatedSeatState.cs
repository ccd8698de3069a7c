/*
 * Shared behavior for states that hold an activation, whether or not its entitlement is active:
 * pulling the server's view of the activation, reading the entitlement, and producing an offline
 * deactivation token. Each public operation runs under the shared activation lock through
 * LockAndExecute. PullRemoteStateInternalWithoutLock is the unlocked core, which subclasses call
 * from code that already holds the lock. A pull maps the server model to persisted data, asks the
 * resolver which state follows, and persists the data. It then either hands control to the new
 * state through TransitionToNewState or runs the subclass's update callback with the old data.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Models;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;
using System;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Persistence.Models;

namespace Solvera.Licensing.Client.States.Base
{
    internal abstract class ActivatedSeatState : InitializedState
    {
        /// <summary>
        /// Subclasses may only be built as Active, LeaseExpired or EntitlementNotActive; both
        /// constructors throw ArgumentException for any other state.
        /// </summary>
        private static readonly ActivationState[] SupportedStates = new[]
        {
            ActivationState.Active, ActivationState.LeaseExpired, ActivationState.EntitlementNotActive
        };

        protected ActivatedSeatState(ActivationState activationState, ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions, IPersistence persistence, IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver, Action<IActivationState> transitionToNewState)
            : base(activationState, apiClientFactory, activationOptions, persistence, dateTimeProvider,
                activationStateResolver, transitionToNewState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        protected ActivatedSeatState(ActivationState activationState, BaseActivationState previousState)
            : base(activationState, previousState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        public sealed override async Task PullRemoteState()
        {
            await LockAndExecute(async () =>
            {
                await PullRemoteStateInternalWithoutLock();
                // This value only satisfies LockAndExecute's generic result and is discarded.
                return Task.FromResult(true);
            });
        }

        /// <summary>
        /// Takes no lock itself, so it is for callers that already run inside LockAndExecute, such
        /// as RefreshLease and Deactivate.
        /// </summary>
        protected async Task PullRemoteStateInternalWithoutLock()
        {
            // Throws IllegalActivationOperationException when the stored activation is offline or
            // missing.
            AssertActivationMode(ActivationMode.Online);

            try
            {
                // Captured before SetState overwrites it, so the callback can compare the old data
                // with the new data.
                var previousState = Persistence.State;

                var activation = await LicensingApiClient.Activation_GetActivationStateAsync();

                var updatedActivationState = ModelMapper.CreateActivationStateDataFromApiModel(activation);

                // The next state is resolved from the fresh data before that data is persisted. If
                // persisting throws, no transition happens.
                var resolvedState = ActivationStateResolver.ResolveNewActivationState(updatedActivationState, this);

                await Persistence.SetState(updatedActivationState);

                // A transition happens only when the state kind changes, and in that case the
                // update callback is skipped.
                if (resolvedState.State != State)
                {
                    TransitionToNewState(resolvedState);
                    return;
                }

                await ActivationStateUpdatedCallback(previousState);
            }
            catch (LicensingApiException<ApiError> e) when (e.IsActivationNotFoundError())
            {
                // The server no longer knows this activation, so local data is dropped and the
                // client falls back to NotActivatedState.
                await Persistence.Clear();
                TransitionToNewState(new NotActivatedState(this));
            }
        }

        public sealed override async Task<ActivationEntitlementData> GetActivationEntitlement()
        {
            return await LockAndExecute(async () =>
            {
                // Offline activations are not queried online. The entitlement stored by offline
                // activation or offline refresh is returned instead.
                if (Persistence.State.Mode == ActivationMode.Offline)
                    return Persistence.OfflineActivationEntitlement;

                var entitlement = await LicensingApiClient.Activation_GetActivationEntitlementAsync();
                return ModelMapper.CreateActivationEntitlementDataFromApiModel(entitlement);
            });
        }

        public sealed override async Task<string> DeactivateOffline()
        {
            return await LockAndExecute(async () =>
            {
                AssertActivationMode(ActivationMode.Offline);

                // The tenant key is checked first, so a missing modulus fails before the
                // activation id is checked.
                var publicTenantRsaKey = GetTenantPublicKey();

                if (Persistence.State?.Id == null)
                {
                    throw new ActivationException(
                        "Invalid activation state. Cannot retrieve activation id from the persistence");
                }

                var offlineRequestTokenPayload = new OfflineDeactivationRequestTokenPayload
                {
                    ActivationId = Persistence.State.Id,
                    TokenIssueDate = DateTimeProvider.UtcNow.UtcDateTime
                };

                // Fails with ActivationException if no encryption key was persisted by the offline
                // activation request.
                var encryptionKey = GetOfflineActivationEncryptionKey();
                var offlineRequestToken =
                    new OfflineRequestToken<OfflineDeactivationRequestTokenPayload>(offlineRequestTokenPayload,
                        encryptionKey);

                var encryptedToken =
                    offlineRequestToken.GenerateEncryptedToken(publicTenantRsaKey,
                        ActivationOptions.Services.OfflineActivationTokenHandler);
                // Local state is cleared as soon as the token exists, so the seat counts as
                // deactivated locally whatever later happens to the token.
                await Persistence.Clear();
                TransitionToNewState(new NotActivatedState(this));
                return encryptedToken;
            });
        }

        protected void AssertActivationMode(ActivationMode expectedMode)
        {
            // A null persisted state gives a null mode, which never equals the expected mode, so
            // that case throws as well.
            if (Persistence.State?.Mode != expectedMode)
                throw IllegalOperationException(Persistence.State?.Mode);
        }
    }
}
