/*
 * Holds everything one activation stores: the API access token and nonce, the activation state,
 * the offline entitlement and encryption key, plus PersistedAt and LibVersion, which Persistence
 * stamps on every save. Storage classes serialize this object as a whole.
 */
using System;
using Newtonsoft.Json;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Persistence.Storage;

namespace Solvera.Licensing.Client.Persistence
{
    public sealed class PersistentData
    {
        public string AccessToken { get; set; }
        public string ApiNonce { get; set; }

        public ActivationStateData ActivationState { get; set; }
        public ActivationEntitlementData OfflineActivationEntitlement { get; set; }
        public string OfflineActivationEncryptionKey { get; set; }

        public DateTimeOffset? PersistedAt { get; set; }
        public string LibVersion { get; set; }

        /// <summary>
        /// Creates an empty instance of PersistentData.
        /// </summary>
        public static PersistentData Empty()
        {
            return new PersistentData();
        }

        /// <summary>
        /// Returns true if all fields of this instance are empty.
        /// </summary>
        public bool IsEmpty()
        {
            // All seven properties must be null; any set value, even a PersistedAt stamp alone,
            // makes the instance non-empty.
            return AccessToken == null &&
                   ApiNonce == null &&
                   ActivationState == null &&
                   OfflineActivationEntitlement == null &&
                   OfflineActivationEncryptionKey == null &&
                   PersistedAt == null &&
                   LibVersion == null;
        }
    }
}
