using Newtonsoft.Json;
using System.Text;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Request token data that is encrypted and signed offline before sending to the client 
    /// </summary>
    internal sealed class OfflineRequestToken<TTokenPayload> :
        OfflineTokenBase<TTokenPayload>
        where TTokenPayload : class, new()
    {
        /// <summary>
        /// Client's eyes only private AES Key -> key for encryption. Symmetric.
        /// </summary>
        public AesKey EncryptionKey { get; }

        /// <summary>
        /// The base constructor validates the payload annotations and throws ArgumentException
        /// before the key is stored.
        /// </summary>
        public OfflineRequestToken(TTokenPayload payload, AesKey encryptionKey)
            : base(payload)
        {
            EncryptionKey = encryptionKey;
        }

        public string GenerateEncryptedToken(PublicRsaKey tenantKey, IOfflineActivationTokenHandler tokenHandler)
        {
            // The payload becomes UTF-8 JSON with the shared options. The handler builds the token
            // from those bytes, this key and the tenant key.
            var serializedPayload = JsonConvert.SerializeObject(Payload, JsonOptions.Default);
            var serializedBytes = Encoding.UTF8.GetBytes(serializedPayload);

            return tokenHandler.GenerateOfflineActivationToken(serializedBytes, EncryptionKey, tenantKey);
        }
    }
}
