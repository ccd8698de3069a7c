/*
 * Builds and reads offline activation tokens. Generating a token encrypts the AES key with the RSA
 * public key and the payload with the AES key. It then writes a three-character version followed
 * by both results as base64 text. Reading a token strips whitespace, checks and drops the version,
 * base64-decodes and AES-decrypts the rest. It then treats the first 256 decrypted bytes as an RSA
 * signature over the remaining bytes, which are returned only if that signature verifies.
 */
using System;
using System.Dynamic;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.OfflineActivation
{
    public class DotNetOfflineActivationTokenHandler : IOfflineActivationTokenHandler
    {
        // 3 chars + base64 encoded encryptedAesKey + base64 encoded encryptedData
        private const int TokenVersionLength = 3;
        /// <summary>
        /// Every token starts with this exact version text, and reading rejects any other prefix.
        /// </summary>
        private const string TokenVersion = "001";
        /// <summary>
        /// This is the signature size in bytes, and the decrypted body is split at exactly this
        /// offset.
        /// </summary>
        private const int SignatureBytesCount = 256;
        /// <summary>
        /// Matches any run of whitespace, so line breaks or spaces inside a token are ignored
        /// before decoding.
        /// </summary>
        private static readonly Regex WhiteSpaceRegex = new Regex("\\s+");

        public string GenerateOfflineActivationToken(byte[] serializedPayload, IAesKey aesKey, IPublicRsaKey rsaKey)
        {
            // The AES key travels RSA-encrypted under the public key, and the payload itself is
            // encrypted with that AES key.
            var encryptedAesKey = rsaKey.Encrypt(aesKey.KeyBytes);
            var encryptedData = aesKey.Encrypt(serializedPayload);

            // No separator is written between the two base64 parts, so a reader has to know the
            // encrypted key's length to split them.
            return TokenVersion + Convert.ToBase64String(encryptedAesKey) + Convert.ToBase64String(encryptedData);
        }



        public byte[] DecryptAndVerifySignature(string encryptedToken, IAesKey aesKey, IPublicRsaKey rsaKey)
        {
            // Whitespace and the plain-text version prefix must be removed first, because the
            // prefix is not part of the base64 text.
            var tokenBytes =
                Convert.FromBase64String(SanitizeTokenAndRemoveTokenVersion(encryptedToken));

            // Unlike generation, the whole body is decrypted with the given AES key, and no
            // encrypted AES key is read from the token.
            var decryptedBytes = aesKey.Decrypt(tokenBytes);

            // first 256 bytes are the signature of the serialized data sent from the server 
            var expectedSignature = decryptedBytes.Take(SignatureBytesCount).ToArray();
            // Take and Skip do not throw on short input; for example, a 100-byte body yields a
            // 100-byte signature and an empty payload.
            var actualBytes = decryptedBytes.Skip(SignatureBytesCount).ToArray();

            // The signature covers only the bytes after it; a mismatch throws
            // CryptographicException and nothing is returned.
            if (!rsaKey.VerifySignature(actualBytes, expectedSignature))
            {
                throw new CryptographicException("Signature is not valid");
            }

            return actualBytes;
        }

        /// <summary>
        /// The token needs at least three characters after whitespace removal, otherwise Substring
        /// throws ArgumentOutOfRangeException.
        /// </summary>
        private static string SanitizeTokenAndRemoveTokenVersion(string token)
        {
            var tokenWithoutWhitespace = WhiteSpaceRegex.Replace(token, string.Empty);

            var tokenVersion = tokenWithoutWhitespace.Substring(0, TokenVersionLength);
            // The comparison is exact and case-sensitive, so a token starting with "002" throws
            // here.
            if (tokenVersion != TokenVersion)
            {
                throw new InvalidOperationException($"Offline Activation Token version {tokenVersion} is not supported");
            }

            return tokenWithoutWhitespace.Substring(TokenVersionLength);
        }
    }
}
