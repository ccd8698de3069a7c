/*
 * Symmetric key with byte-level encrypt and decrypt, plus Base64 and raw-byte export.
 */
namespace Solvera.Licensing.Client.Cryptography
{
    public interface IAesKey
    {
        byte[] Encrypt(byte[] data);

        byte[] Decrypt(byte[] data);

        string ToBase64String();

        byte[] KeyBytes { get; }
    }
}
