/*
 * Wraps a 2048-bit RSA public key given as a base64url modulus. The key is validated once at
 * construction, and a fresh crypto provider is built and disposed for each encryption, signature
 * check or PEM export, so no provider is kept between calls.
 */
using System;
using System.Security.Cryptography;

namespace Solvera.Licensing.Client.Cryptography
{
	internal sealed class PublicRsaKey : IPublicRsaKey
	{
		private readonly string _rsaKeyModulus;

		private const int RsaKeySize = 2048;
		public const int SignatureBytesCount = 256;
		public const int RsaBase64BlockLength = 344;

		public PublicRsaKey(string rsaKeyModulus)
		{
			try
			{
				// Building and disposing a provider here makes a malformed modulus fail in the
				// constructor, rewrapped as ArgumentException, rather than on first use.
				using (CreateRsaCryptoServiceProvider(rsaKeyModulus))
				{
					//Ensure that crypto service provider can be created
				}

				_rsaKeyModulus = rsaKeyModulus;
			}
			catch (Exception ex)
			{
				throw new ArgumentException("Provided key is not valid", nameof(rsaKeyModulus), ex);
			}
		}

		private static RSACryptoServiceProvider CreateRsaCryptoServiceProvider(string rsaKeyModulus)
		{
			var rsaCsp = new RSACryptoServiceProvider(RsaKeySize);
			rsaCsp.ImportParameters(new RSAParameters
			{
				//This is base64url string which refers to public key modulus
				Modulus = DecodeBytes(rsaKeyModulus),
				// AQAB defines public exponent used, refers to number 65537, which is public key exponent
				Exponent = DecodeBytes("AQAB")
			});
			return rsaCsp;
		}

		public byte[] Encrypt(byte[] data)
		{
			using (var rsaCsp = CreateRsaCryptoServiceProvider(_rsaKeyModulus))
			{
				// Passing true selects OAEP padding rather than PKCS#1 v1.5.
				return rsaCsp.Encrypt(data, true);
			}
		}

		public bool VerifySignature(byte[] data, byte[] signature)
		{
			using (var sha256 = SHA256.Create())
			{
				var hash = sha256.ComputeHash(data);
				using (var rsaCsp = CreateRsaCryptoServiceProvider(_rsaKeyModulus))
				{
					return rsaCsp.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA256"), signature);
				}
			}
		}

		public string ExportToPem()
		{
			using (var rsaCsp = CreateRsaCryptoServiceProvider(_rsaKeyModulus))
			{
				return PemRsaKeyExporter.ExportPublicKey(rsaCsp);
			}
		}

		private static byte[] DecodeBytes(string base64Url)
		{
			string incoming = base64Url.Replace('-', '+').Replace('_', '/');
			// Restores base64 padding: a 43-character string gives 4 - 3 = 1 '=', while a length
			// that is a multiple of four gives 4, which the check skips.
			int paddingLength = 4 - incoming.Length % 4;
			if (paddingLength < 4)
			{
				incoming += new string('=', paddingLength);
			}

			return Convert.FromBase64String(incoming);
		}
	}
}
