/*
 * Adds lease and deactivation operations for states whose entitlement is still active. Online
 * refresh and deactivation call the API under the activation lock and turn known API errors into
 * outcomes. A missing activation clears storage and moves to NotActivatedState. An inactive
 * entitlement re-pulls remote state so the resolver can choose the matching state. A refused
 * refresh is reported as a failure. Offline refresh decrypts a response token and stores its state
 * and entitlement. Subclasses learn of any successful refresh through LeaseRefreshedCallback.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Models;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;
using System;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.States.Base
{
    internal abstract class ActivatedSeatWithActiveEntitlementState : ActivatedSeatState
    {
        /// <summary>
        /// Narrower than the parent's list: EntitlementNotActive is left out, so both constructors
        /// throw for it.
        /// </summary>
        private static readonly ActivationState[] SupportedStates = new[]
        {
            ActivationState.Active, ActivationState.LeaseExpired
        };

        protected ActivatedSeatWithActiveEntitlementState(ActivationState activationState,
            ILicensingApiClientFactory apiClientFactory, ActivationOptions activationOptions,
            IPersistence persistence, IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver, Action<IActivationState> transitionToNewState)
            : base(activationState, apiClientFactory, activationOptions, persistence, dateTimeProvider,
                activationStateResolver, transitionToNewState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        protected ActivatedSeatWithActiveEntitlementState(ActivationState activationState,
            BaseActivationState previousState)
            : base(activationState, previousState)
        {
            AssertSupportedActivationState(activationState, SupportedStates);
        }

        /// <summary>
        /// A seat that is already activated cannot be activated again, so this call always throws.
        /// </summary>
        public sealed override Task Activate(ActivationCredentialsModel activationCredentials,
            string seatName = null)
        {
            throw IllegalOperationException();
        }

        public sealed override async Task<ActivationOperationRes> RefreshLease()
        {
            return await LockAndExecute(async () =>
            {
                AssertActivationMode(ActivationMode.Online);

                try
                {
                    var refreshedActivation = await LicensingApiClient.Activation_RefreshAsync();

                    // The refreshed access token is persisted before the activation state that
                    // came with it.
                    await Persistence.SetAccessToken(refreshedActivation.AccessToken);

                    var activationStateData =
                        ModelMapper.CreateActivationStateDataFromApiModel(refreshedActivation.Activation);
                    await Persistence.SetState(activationStateData);

                    // Unlike a remote pull, no resolver runs and no transition happens here; only
                    // the subclass callback runs.
                    await LeaseRefreshedCallback();
                    return ActivationOperationRes.Success();
                }
                catch (LicensingApiException<ApiError> e) when (e.IsActivationNotFoundError())
                {
                    await Persistence.Clear();
                    TransitionToNewState(new NotActivatedState(this));
                    // This and the other failure results return the API error from e.Result to the
                    // caller.
                    return ActivationOperationRes.Failure(e.Result);
                }
                catch (LicensingApiException<ApiError> e) when (e.IsEntitlementNotActiveError())
                {
                    // Runs the pull without taking the lock again, because this code already holds
                    // it. The pull may move the client to another state.
                    await PullRemoteStateInternalWithoutLock();
                    return ActivationOperationRes.Failure(e.Result);
                }
                catch (LicensingApiException<ApiError> e) when (e.IsCannotRefreshActivationError())
                {
                    // The stored state is left as it was; the caller only receives the failure.
                    return ActivationOperationRes.Failure(e.Result);
                }
            });
        }

        public sealed override async Task RefreshLeaseOffline(string offlineRefreshToken)
        {
            await LockAndExecute(async () =>
            {
                AssertActivationMode(ActivationMode.Offline);

                var publicTenantRsaKey = GetTenantPublicKey();

                var encryptionKey = GetOfflineActivationEncryptionKey();

                // Decryption needs the persisted AES key and the tenant public key. Both lookups
                // throw ActivationException before this point when either is missing.
                var refreshResponseToken =
                    OfflineResponseToken.Decrypt<OfflineRefreshResponseTokenPayload>(offlineRefreshToken,
                        encryptionKey, publicTenantRsaKey, ActivationOptions.Services.OfflineActivationTokenHandler);

                var activationStateData =
                    ModelMapper.CreateActivationStateDataFromApiModel(refreshResponseToken.Payload.ActivationState);

                var entitlementData =
                    ModelMapper.CreateActivationEntitlementDataFromApiModel(refreshResponseToken.Payload
                        .ActivationEntitlement);

                // Both records are replaced, so in offline mode GetActivationEntitlement then
                // returns the refreshed entitlement.
                await Persistence.SetState(activationStateData);
                await Persistence.SetOfflineActivationEntitlement(entitlementData);

                await LeaseRefreshedCallback();
                return Task.FromResult(true);
            });
        }

        public sealed override async Task<ActivationOperationRes> Deactivate()
        {
            return await LockAndExecute(async () =>
            {
                AssertActivationMode(ActivationMode.Online);

                try
                {
                    // The server call comes first. Storage is cleared only after the call succeeds
                    // or reports that the activation is already gone.
                    await LicensingApiClient.Activation_DeactivateAsync();
                    await Persistence.Clear();
                    TransitionToNewState(new NotActivatedState(this));
                    return ActivationOperationRes.Success();
                }
                catch (LicensingApiException<ApiError> e) when (e.IsActivationNotFoundError())
                {
                    await Persistence.Clear();
                    TransitionToNewState(new NotActivatedState(this));
                    // An activation that is already missing on the server counts as a successful
                    // deactivation.
                    return ActivationOperationRes.Success();
                }
                catch (LicensingApiException<ApiError> e) when (e.IsEntitlementNotActiveError())
                {
                    await PullRemoteStateInternalWithoutLock();
                    return ActivationOperationRes.Failure(e.Result);
                }
            });
        }

        /// <summary>
        /// Called inside the lock after each successful online or offline refresh.
        /// </summary>
        protected abstract Task LeaseRefreshedCallback();
    }
}
