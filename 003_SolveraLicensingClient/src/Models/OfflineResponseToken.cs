/*
 * Turns an encrypted offline response string into a validated payload object. The handler decrypts
 * the string with the AES key and checks its signature with the RSA key. The resulting bytes are
 * read as UTF-8 JSON into the payload type, and the base constructor then checks the payload's
 * data annotations. The non-generic Decrypt wraps any failure along that path in one
 * ActivationException.
 */
using System;
using Newtonsoft.Json;
using System.Text;
using Solvera.Licensing.Client.Cryptography;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Services;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Models
{
    /// <summary>
    /// Response token data that is decrypted and verified immediately after parsing before using locally in the client. 
    /// </summary>
    internal sealed class OfflineResponseToken<TTokenPayload> :
        OfflineTokenBase<TTokenPayload>
        where TTokenPayload : class, new()
    {
        /// <summary>
        /// The constructor is private, so an instance can only come from DecryptAndVerifySignature.
        /// Any payload it holds has therefore passed the handler step and validation.
        /// </summary>
        private OfflineResponseToken(TTokenPayload payload)
            : base(payload)
        {

        }

        public static OfflineResponseToken<TTokenPayload> DecryptAndVerifySignature(string encryptedToken,
                                                                                    AesKey encryptionKey,
                                                                                    PublicRsaKey signingKey,
                                                                                    IOfflineActivationTokenHandler tokenHandler)
        {
            var serializedToken = tokenHandler.DecryptAndVerifySignature(encryptedToken,
                                                                         encryptionKey,
                                                                         signingKey);


            var tokenPayload = JsonConvert.DeserializeObject<TTokenPayload>(Encoding.UTF8.GetString(serializedToken), JsonOptions.Default);

            return new OfflineResponseToken<TTokenPayload>(tokenPayload);
        }
    }

    internal static class OfflineResponseToken
    {
        /// <exception cref="ActivationException">Thrown when token cannot be decrypted or verify public key against data.</exception>
        public static OfflineResponseToken<TPayload> Decrypt<TPayload>(string encryptedToken,
                                                                       AesKey encryptionKey,
                                                                       PublicRsaKey signingKey,
                                                                       IOfflineActivationTokenHandler tokenHandler)
            where TPayload : class, new()
        {
            // Any exception from decryption, signature checking, JSON parsing or payload
            // validation is caught here. That includes the ArgumentException thrown by the base
            // class. It is rethrown as ActivationException with the original as the inner
            // exception.
            try
            {
                return OfflineResponseToken<TPayload>.DecryptAndVerifySignature(encryptedToken,
                    encryptionKey,
                    signingKey,
                    tokenHandler);
            }
            catch (Exception ex)
            {
                throw new ActivationException("Provided token is invalid", ex);
            }
        }
    }
}
