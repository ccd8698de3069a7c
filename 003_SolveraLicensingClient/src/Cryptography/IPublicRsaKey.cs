/*
 * Public RSA key: encrypts data, verifies signatures and exports to PEM.
 */
namespace Solvera.Licensing.Client.Cryptography
{
    public interface IPublicRsaKey
    {
        byte[] Encrypt(byte[] data); 
        bool VerifySignature(byte[] data, byte[] signature);
        string ExportToPem();
    }
}
