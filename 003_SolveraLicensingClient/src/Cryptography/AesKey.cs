/*
 * Wraps a raw AES key and uses it to encrypt and decrypt byte arrays. A key comes from a Base64
 * string, from a byte array or from New. Encrypt and Decrypt each build a fresh Aes instance from
 * the stored key bytes and the shared IV, then run the data through a CryptoStream into memory.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;

namespace Solvera.Licensing.Client.Cryptography
{
    internal sealed class AesKey : IAesKey
    {
        private readonly byte[] _keyBytes;

        public byte[] KeyBytes => _keyBytes;

        public AesKey(string base64Key)
        {
            try
            {
                // Assigning the decoded bytes to a throwaway Aes instance makes the Aes key setter
                // check the key length. A string that decodes to a wrong-sized key fails here, and
                // so does a badly formed Base64 string; both are rethrown as ArgumentException.
                _keyBytes = Convert.FromBase64String(base64Key);
                using (var key = Aes.Create())
                {
                    key.Key = _keyBytes;
                }
            }
            catch (Exception ex)
            {
                throw new ArgumentException("Provided key is not valid", nameof(base64Key), ex);
            }
        }

        public AesKey(byte[] key)
        {
            _keyBytes = key;
        }

        public static AesKey New()
        {
            using (var aes = Aes.Create())
            {
                // 256 bits gives a 32-byte key, which ToBase64String renders as 44 characters.
                aes.KeySize = AesKeySize;
                aes.GenerateKey();

                return new AesKey(aes.Key);
            }
        }

        public string ToBase64String()
        {
            return Convert.ToBase64String(_keyBytes);
        }

        public byte[] Encrypt(byte[] data)
        {
            using (var aes = GetAesCryptoServicesProvider())
            using (var encryptor = aes.CreateEncryptor(aes.Key, aes.IV))
            {
                return PerformCryptography(data, encryptor);
            }
        }

        public byte[] Decrypt(byte[] data)
        {
            using (var aes = GetAesCryptoServicesProvider())
            using (var decryptor = aes.CreateDecryptor(aes.Key, aes.IV))
            {
                return PerformCryptography(data, decryptor);
            }
        }

        private static byte[] PerformCryptography(byte[] data, ICryptoTransform cryptoTransform)
        {
            using (var memoryStream = new MemoryStream())
            using (var cryptoStream = new CryptoStream(memoryStream, cryptoTransform, CryptoStreamMode.Write))
            {
                cryptoStream.Write(data, 0, data.Length);
                // FlushFinalBlock writes the last padded block before the buffer is read. Without
                // it, ToArray would return output missing its final block. For example, 20 bytes
                // of data encrypt to 32 bytes with the default PKCS7 padding.
                cryptoStream.FlushFinalBlock();

                return memoryStream.ToArray();
            }
        }

        private Aes GetAesCryptoServicesProvider()
        {
            var aes = Aes.Create();

            aes.Key = _keyBytes;
            aes.IV = Iv;
            return aes;
        }

        private const int AesKeySize = 256;
        private static readonly byte[] Iv = Enumerable.Repeat((byte) 32, 16).ToArray();
    }
}
