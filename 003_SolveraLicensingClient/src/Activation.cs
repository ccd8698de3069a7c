using System;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.States;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client
{
    /// <summary>
    /// One product's activation. It starts Uninitialized and hands every call to its current
    /// state; a state moves on by passing its successor to the transition callback.
    /// </summary>
    public sealed class Activation : IActivation
    {
        private readonly ActivationOptions _options;
        /// <summary>
        /// This is replaced only in TransitionToNewState.
        /// </summary>
        private IActivationState _state;

        public Activation(Action<ActivationOptionsBuilder> configure)
            : this(BuildOptions(configure))
        {
        }

        internal Activation(ActivationOptions options)
        {
            _options = options;
            var dateTimeProvider = options.Services.DateTimeProvider;

            // The first state is handed everything a later state needs. Its last argument is the
            // callback a state calls to move on.
            _state = new UninitializedState(new LicensingApiClientFactory(options), options,
                new Persistence.Persistence(options.Storage, dateTimeProvider), dateTimeProvider,
                new ActivationStateResolver(dateTimeProvider), TransitionToNewState);
        }

        private static ActivationOptions BuildOptions(Action<ActivationOptionsBuilder> configure)
        {
            var builder = new ActivationOptionsBuilder();
            configure(builder);
            return builder.Build();
        }

        /// <summary>
        /// The old state is disposed (stopping its lease timer) before the caller's callback hears
        /// of the change.
        /// </summary>
        private void TransitionToNewState(IActivationState newState)
        {
            // The swap happens first so new calls already reach the new state. The old one is
            // disposed afterwards.
            var oldState = _state;
            _state = newState;
            oldState.Dispose();

            // The callback gets the old state's value and this activation, whose State already
            // reports the new one.
            _options.TransitionToNewStateCallback?.Invoke(oldState.State, this);
        }

        /// <summary>
        /// Every member reads the current state at call time, so no caller holds on to a state that
        /// has been replaced.
        /// </summary>
        public ActivationState State => _state.State;
        public ActivationInfo Info => _state.Info;
        public IFeatureSet Features => _state.Features;

        public Task Initialize() => _state.Initialize();

        public Task Activate(ActivationCredentialsModel activationCredentials, string seatName = null) =>
            _state.Activate(activationCredentials, seatName);

        /// <summary>
        /// This shortcut sends only the code, with no seat name.
        /// </summary>
        public Task ActivateWithCode(string activationCode) =>
            Activate(new ActivationCredentialsModel { ActivationCode = activationCode });

        public Task<string> GenerateOfflineActivationRequestToken(string activationCode, string seatName = null,
            string stateMetadata = null) =>
            _state.GenerateOfflineActivationRequestToken(activationCode, seatName, stateMetadata);

        public Task<string> ActivateOffline(string offlineActivationResponseToken) =>
            _state.ActivateOffline(offlineActivationResponseToken);

        public Task<ActivationOperationRes> Deactivate() => _state.Deactivate();
        public Task<string> DeactivateOffline() => _state.DeactivateOffline();
        public Task<ActivationOperationRes> RefreshLease() => _state.RefreshLease();
        public Task RefreshLeaseOffline(string offlineRefreshToken) => _state.RefreshLeaseOffline(offlineRefreshToken);
        public Task PullRemoteState() => _state.PullRemoteState();
        public Task PullPersistedState() => _state.PullPersistedState();
        public Task<ActivationEntitlementData> GetActivationEntitlement() => _state.GetActivationEntitlement();

        /// <summary>
        /// Only the current state is disposed here; earlier states were disposed when they were
        /// replaced.
        /// </summary>
        public void Dispose()
        {
            _state.Dispose();
        }
    }
}
