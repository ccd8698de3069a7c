/*
 * Public contract for one product activation. It exposes the current state, info and feature set.
 * It covers online activation, deactivation and lease refresh, plus offline counterparts that
 * exchange string tokens. It can also resync from the server or from local persistence. Initialize
 * is expected before other calls.
 */
using System;
using System.Threading.Tasks;
using Solvera.Licensing.Client.States;

namespace Solvera.Licensing.Client
{
    public interface IActivation : IDisposable
    {
        ActivationState State { get; }
        ActivationInfo Info { get; }
        Task Initialize();
        Task Activate(Api.ActivationCredentialsModel activationCredentials, string seatName = null);
        Task<string> GenerateOfflineActivationRequestToken(string activationCode, string seatName = null, string stateMetadata = null);
        Task<string> ActivateOffline(string offlineActivationResponseToken);
        Task<ActivationOperationRes> Deactivate();
        Task<string> DeactivateOffline();
        Task<ActivationOperationRes> RefreshLease();
        Task RefreshLeaseOffline(string offlineRefreshToken);
        Task PullRemoteState();
        Task PullPersistedState();
        Task<Persistence.Models.ActivationEntitlementData> GetActivationEntitlement();
        IFeatureSet Features { get; }
    }
}
