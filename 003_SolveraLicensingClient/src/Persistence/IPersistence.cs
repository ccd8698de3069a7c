/*
 * Per-activation local store for the access token, API nonce, state, offline entitlement and
 * offline encryption key. Reads are synchronous properties, and writes are async setters.
 * LicensingApiClientFactory reads AccessToken and ApiNonce through closures on each request and
 * writes nonces through SetApiNonce.
 */
using System.Threading.Tasks;
using Solvera.Licensing.Client.Persistence.Models;

namespace Solvera.Licensing.Client.Persistence
{
    internal interface IPersistence
    {
        string LocalStorageId { get; }

        string AccessToken { get; }
        
        string ApiNonce { get; }
        
        ActivationStateData State { get; }

        ActivationEntitlementData OfflineActivationEntitlement { get; }
        
        string OfflineActivationEncryptionKey { get; }

        Task Initialize();

        Task<bool> Reload();

        Task SetAccessToken(string accessToken);
        
        Task SetApiNonce(string requestNonce);

        Task SetState(ActivationStateData state);

        Task SetOfflineActivationEntitlement(ActivationEntitlementData entitlement);

        Task SetOfflineEncryptionKey(string encryptionKey);

        Task Clear();
    }
}
