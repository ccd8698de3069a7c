/*
 * Root of the activation state machine. Each state object wraps shared dependencies (API client
 * factory, options, persistence, clock and resolver) and a callback that swaps in the next state.
 * A new state is usually built from the previous one, which passes all of these along, and its
 * feature set is computed from the state kind when it is constructed. The class also holds helpers
 * that subclasses use: online and offline activation, offline request token generation, and key
 * lookups. LockAndExecute serializes each operation on the activation lock taken from the options.
 */
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Features;
using Solvera.Licensing.Client.Models;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Solvera.Licensing.Client.States.Base
{
    internal abstract class BaseActivationState : IActivationState
    {
        private readonly ILicensingApiClientFactory _apiClientFactory;
        protected readonly ActivationOptions ActivationOptions;
        protected readonly IPersistence Persistence;

        /// <summary>
        /// A client is requested from the factory, with the current persistence, on every access;
        /// this state never caches it.
        /// </summary>
        protected ILicensingApiClient LicensingApiClient =>
            _apiClientFactory.GetClientForActivation(Persistence);

        protected readonly IDateTimeProvider DateTimeProvider;
        protected readonly IActivationStateResolver ActivationStateResolver;

        protected BaseActivationState(ActivationState state, ILicensingApiClientFactory apiClientFactory,
            ActivationOptions activationOptions, IPersistence persistence, IDateTimeProvider dateTimeProvider,
            IActivationStateResolver activationStateResolver, Action<IActivationState> transitionToNewState)
        {
            State = state;
            _apiClientFactory = apiClientFactory;
            ActivationOptions = activationOptions;
            Persistence = persistence;
            TransitionToNewState = transitionToNewState;

            DateTimeProvider = dateTimeProvider;
            ActivationStateResolver = activationStateResolver;

            // The feature set depends on State and the shared dependencies. It stays fixed unless
            // SyncFeaturesFromPersistedState rebuilds it.
            Features = FeatureSetFactory.GetFeatureSetForState(State, apiClientFactory, persistence,
                activationOptions.ActivationOperationLock);
        }

        /// <summary>
        /// Copies every dependency, including the transition callback, so a chain of states shares
        /// one persistence, one lock and one callback.
        /// </summary>
        protected BaseActivationState(ActivationState state, BaseActivationState previousState)
            : this(state, previousState._apiClientFactory, previousState.ActivationOptions, previousState.Persistence,
                previousState.DateTimeProvider, previousState.ActivationStateResolver,
                previousState.TransitionToNewState)
        {
        }

        public ActivationState State { get; }

        public ActivationInfo Info
        {
            get
            {
                // Before initialization the stored data has not been loaded, so the info comes
                // from the options alone.
                if (State == ActivationState.Uninitialized)
                {
                    return new ActivationInfo(ActivationOptions, Persistence.LocalStorageId);
                }

                // Falls back to the options when no activation data is stored.
                return Persistence.State != null
                    ? new ActivationInfo(Persistence.State, Persistence.LocalStorageId, DateTimeProvider)
                    : new ActivationInfo(ActivationOptions, Persistence.LocalStorageId);
            }
        }

        public IFeatureSet Features { get; private set; }

        /// <summary>
        /// Rebuilds Features the same way the constructor does, for use after the persisted data
        /// changes while the state kind stays the same.
        /// </summary>
        protected void SyncFeaturesFromPersistedState()
        {
            Features = FeatureSetFactory.GetFeatureSetForState(State, _apiClientFactory, Persistence,
                ActivationOptions
                    .ActivationOperationLock);
        }

        /// <summary>
        /// States hand over control by calling this with the next state object.
        /// </summary>
        public Action<IActivationState> TransitionToNewState { get; }

        public abstract Task Initialize();
        public abstract Task Activate(ActivationCredentialsModel activationCredentials, string seatName = null);

        public abstract Task<string> GenerateOfflineActivationRequestToken(string activationCode,
            string seatName = null,
            string stateMetadata = null);

        public abstract Task<string> ActivateOffline(string offlineActivationResponseToken);
        public abstract Task<string> DeactivateOffline();
        public abstract Task<ActivationOperationRes> RefreshLease();
        public abstract Task RefreshLeaseOffline(string offlineRefreshToken);
        public abstract Task PullRemoteState();
        public abstract Task PullPersistedState();
        public abstract Task<ActivationEntitlementData> GetActivationEntitlement();
        public abstract Task<ActivationOperationRes> Deactivate();

        /// <summary>
        /// The exception carries the current State and, when given, the activation mode, so the
        /// caller can see why the call was refused.
        /// </summary>
        protected Exception IllegalOperationException(ActivationMode? activationMode = null)
        {
            return new IllegalActivationOperationException(State, activationMode);
        }

        protected static void AssertSupportedActivationState(ActivationState activationState,
            IEnumerable<ActivationState> supportedStates)
        {
            // All returns true on an empty list, so an empty supported list rejects every state.
            if (supportedStates.All(x => x != activationState))
                throw new ArgumentException($"State '{activationState}' not supported", nameof(activationState));
        }

        protected PublicRsaKey GetTenantPublicKey()
        {
            // Every offline flow needs the modulus. Generating a request token, for example, fails
            // here before any payload is built.
            if (ActivationOptions.OfflineActivationOptions?.TenantRsaKeyModulus == null)
            {
                throw new ActivationException(
                    $"'{nameof(ActivationOptions.OfflineActivationOptions.TenantRsaKeyModulus)}' must be initialized to use the offline activation flow. See '{nameof(ActivationOptionsBuilder.WithOfflineActivationSupport)}()' option for more details");
            }

            return new PublicRsaKey(ActivationOptions.OfflineActivationOptions.TenantRsaKeyModulus);
        }

        protected AesKey GetOfflineActivationEncryptionKey()
        {
            // Whitespace-only keys are rejected, as well as null and empty ones.
            if (string.IsNullOrWhiteSpace(Persistence.OfflineActivationEncryptionKey))
            {
                throw new ActivationException(
                    $"The encryption key has not been persisted properly, offline operation cannot proceed");
            }

            return new AesKey(Persistence.OfflineActivationEncryptionKey);
        }

        protected async Task<string> GenerateOfflineActivationRequestTokenInternal(string activationCode,
            string seatName, string stateMetadata)
        {
            return await LockAndExecute(async () =>
            {
                var publicRsaKey = GetTenantPublicKey();

                var offlineRequestTokenPayload = new OfflineActivationRequestTokenPayload
                {
                    ActivationCode = activationCode,
                    ProductId = ActivationOptions.ProductId,
                    SeatId = ActivationOptions.SeatIdProvider(),
                    SeatName = seatName,
                    AppStateMetadata = stateMetadata,
                    TokenIssueDate = DateTimeProvider.UtcNow.UtcDateTime,
                    RequestId = Guid.NewGuid().ToString()
                };

                // Any persisted key is reused, so a response to an earlier request can still be
                // decrypted with the stored key; a new key is created only when none is stored.
                var encryptionKey = Persistence.OfflineActivationEncryptionKey == null
                    ? AesKey.New()
                    : new AesKey(Persistence.OfflineActivationEncryptionKey);

                var offlineRequestToken =
                    new OfflineRequestToken<OfflineActivationRequestTokenPayload>(offlineRequestTokenPayload,
                        encryptionKey);

                var encryptedToken =
                    offlineRequestToken.GenerateEncryptedToken(publicRsaKey,
                        ActivationOptions.Services.OfflineActivationTokenHandler);

                // The key is written only after the token has been built and only when it differs
                // from the stored key, so a failure earlier leaves storage untouched.
                // GetOfflineActivationEncryptionKey later reads this key to decrypt the response.
                if (encryptionKey.ToBase64String() != Persistence.OfflineActivationEncryptionKey)
                {
                    await Persistence.SetOfflineEncryptionKey(encryptionKey.ToBase64String());
                }

                return encryptedToken;
            });
        }

        protected async Task ActivateInternal(ActivationCredentialsModel activationCredentials,
            string seatName = null)
        {
            await LockAndExecute(async () =>
            {
                // Checked inside the lock, so a null argument still acquires and releases the lock
                // before the exception escapes.
                if (activationCredentials == null) throw new ArgumentNullException(nameof(activationCredentials));

                var apiResponse = await LicensingApiClient.Activate_ActivateAsync(
                    new ActivateEntitlementApiRequest
                    {
                        ActivationCredentials = activationCredentials,
                        ProductId = ActivationOptions.ProductId,
                        SeatId = ActivationOptions.SeatIdProvider(),
                        SeatName = seatName
                    });

                var activationData = ModelMapper.CreateActivationStateDataFromApiModel(apiResponse.Activation);

                // The token and state are persisted before the transition, so ActiveState is built
                // with the new data already in storage.
                await Persistence.SetAccessToken(apiResponse.AccessToken);
                await Persistence.SetState(activationData);
                TransitionToNewState(new ActiveState(this));
                return Task.FromResult(true);
            });
        }

        protected async Task<string> ActivateOfflineInternal(string offlineActivationResponseToken)
        {
            return await LockAndExecute(async () =>
            {
                var publicRsaKey = GetTenantPublicKey();

                var encryptionKey = GetOfflineActivationEncryptionKey();

                // Decryption uses the key stored when the request token was generated.
                // ActivateOffline therefore fails until a request token has been generated against
                // the same storage.
                var responseToken =
                    OfflineResponseToken.Decrypt<OfflineActivationResponseTokenPayload>(
                        offlineActivationResponseToken, encryptionKey, publicRsaKey,
                        ActivationOptions.Services.OfflineActivationTokenHandler);

                var activationData =
                    ModelMapper.CreateActivationStateDataFromApiModel(responseToken.Payload.ActivationState);

                var entitlementData =
                    ModelMapper.CreateActivationEntitlementDataFromApiModel(responseToken.Payload.ActivationEntitlement);

                await Persistence.SetState(activationData);
                await Persistence.SetOfflineActivationEntitlement(entitlementData);

                TransitionToNewState(new ActiveState(this));

                // Hands the app state metadata from the response payload back to the caller.
                return responseToken.Payload.AppStateMetadata;
            });
        }

        protected async Task<TResult> LockAndExecute<TResult>(Func<Task<TResult>> operation)
        {
            // With CancellationToken.None the wait for the lock cannot be cancelled. The finally
            // block releases the lock even when the operation throws.
            await ActivationOptions.ActivationOperationLock.AcquireLock(CancellationToken.None);
            try
            {
                return await operation.Invoke();
            }
            finally
            {
                await ActivationOptions.ActivationOperationLock.ReleaseLock(CancellationToken.None);
            }
        }

        /// <summary>
        /// Each concrete state decides what it must release.
        /// </summary>
        public abstract void Dispose();
    }
}
