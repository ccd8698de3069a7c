/*
 * Offline tokens: builds one from a serialized payload, and decrypts and verifies one back to
 * bytes, using AES and RSA keys.
 */
using Solvera.Licensing.Client.Cryptography;

namespace Solvera.Licensing.Client.Services
{
    public interface IOfflineActivationTokenHandler
    {
        string GenerateOfflineActivationToken(byte[] serializedPayload, IAesKey aesKey, IPublicRsaKey rsaKey);
        byte[] DecryptAndVerifySignature(string encryptedToken, IAesKey aesKey, IPublicRsaKey rsaKey);
    }
}
