using System;
using System.IO;
using System.Net.Http;
using System.Security.Cryptography;
using System.Threading.Tasks;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Persistence.Storage;
using Xunit;

namespace Security.Tests
{
    /// <summary>
    /// The client's calls into the native Solvera2Core stand-in from stubs/.
    /// </summary>
    [Collection(StandInServerCollection.Name)]
    public class Solvera2CoreTests
    {
        [Fact]
        public void FingerprintStaysTheSameForThisMachine()
        {
            var fingerprint = Solvera2Core.DeviceFingerprint.GenerateForCurrentMachine();
            // 64 lower-case hex digits, and the same on every call.
            Assert.Matches("^[0-9a-f]{64}$", fingerprint);
            Assert.Equal(fingerprint, Solvera2Core.DeviceFingerprint.GenerateForCurrentMachine());
        }

        [Fact]
        public async Task SecureStorageKeepsTheActivationEncryptedAndLoadsItBack()
        {
            using (var folder = new TempFolder())
            {
                // The "sub" directory does not exist yet, so saving must create it.
                var file = Path.Combine(folder.Path, "sub", "activation.license");
                var activation = new Activation(ActivationTests.Options(Solvera2Core.SecureActivationStorage.WithFile(file)));
                await activation.Initialize();
                await Assert.ThrowsAsync<LicensingApiException<ApiError>>(() => activation.ActivateWithCode("CODE-1"));

                var nonce = (await Solvera2Core.SecureActivationStorage.WithFile(file).Load()).ApiNonce;
                Assert.False(string.IsNullOrEmpty(nonce));
                // Neither the nonce nor its field name appears in the file, so the content is not
                // plain text.
                Assert.DoesNotContain(nonce, File.ReadAllText(file));
                Assert.DoesNotContain("apiNonce", File.ReadAllText(file));

                // A fresh Activation over the same file must load it without error and stay
                // NotActivated.
                var reopened = new Activation(ActivationTests.Options(Solvera2Core.SecureActivationStorage.WithFile(file)));
                await reopened.Initialize();
                Assert.Equal(ActivationState.NotActivated, reopened.State);

                await Solvera2Core.SecureActivationStorage.WithFile(file).Clear();
                Assert.False(File.Exists(file));
                // After Clear, Load returns empty data rather than throwing on the missing file.
                Assert.True((await Solvera2Core.SecureActivationStorage.WithFile(file).Load()).IsEmpty());
            }
        }

        [Fact]
        public async Task AppDirectoryStorageLivesInTheUserDataFolder()
        {
            // XDG_DATA_HOME is process-wide, so it is restored in finally.
            var previous = Environment.GetEnvironmentVariable("XDG_DATA_HOME");
            using (var folder = new TempFolder())
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", folder.Path);
                try
                {
                    var storage = Solvera2Core.SecureActivationStorage.WithAppDirectory(PredefinedSystemFolder.UserData, "SelreRa");
                    Assert.Equal(Path.Combine(folder.Path, "SelreRa", ".license"), storage.StorageId);
                    await storage.Save(new Solvera.Licensing.Client.Persistence.PersistentData { OfflineActivationEncryptionKey = "key" });
                    Assert.Equal("key", (await Solvera2Core.SecureActivationStorage.WithAppDirectory(PredefinedSystemFolder.UserData, "SelreRa").Load()).OfflineActivationEncryptionKey);
                    // PublicData does not follow XDG_DATA_HOME.
                    Assert.StartsWith("/usr/share/", Solvera2Core.SecureActivationStorage.WithAppDirectory(PredefinedSystemFolder.PublicData, "SelreRa").StorageId);
                }
                finally
                {
                    Environment.SetEnvironmentVariable("XDG_DATA_HOME", previous);
                }
            }

            // Only absolute paths are accepted.
            Assert.Throws<ArgumentException>(() => Solvera2Core.SecureActivationStorage.WithFile("relative/activation.license"));
        }

        [Fact]
        public async Task NativeHandlerBuildsRequestsAndRefusesUnsignedResponses()
        {
            // The client gets only the modulus. The private half stays here to decrypt the request
            // token.
            using (var rsa = new RSACryptoServiceProvider(2048))
            {
                var modulus = OrionLicensingTests.Modulus(rsa);
                var activation = new Activation(opt =>
                {
                    ActivationTests.Options(new InMemoryActivationStorage())(opt);
                    opt.WithSeatId(() => "seat-1").WithOfflineActivationSupport(offline => offline.UseTenantRsaKeyModulus(modulus));
                });
                await activation.Initialize();

                // Quotes and braces check that values are escaped into the payload, not formatted
                // into its text.
                var token = await activation.GenerateOfflineActivationRequestToken("CODE-\"quoted\"", "Seat {1}", "state");
                var payload = OrionLicensingTests.DecryptRequestToken(token, rsa);
                Assert.Equal("CODE-\"quoted\"", (string)payload["ActivationCode"]);
                Assert.Equal("prod_test", (string)payload["ProductId"]);
                Assert.Equal("seat-1", (string)payload["SeatId"]);
                Assert.Equal("Seat {1}", (string)payload["SeatName"]);

                // The prefix of a real token followed by zero bytes, so it carries no valid
                // signature.
                var unsigned = "001" + Convert.ToBase64String(new byte[512]);
                var refused = await Assert.ThrowsAsync<ActivationException>(() => activation.ActivateOffline(unsigned));
                Assert.Equal("Provided token is invalid", refused.Message);
                // The native error is wrapped, and the state stays unchanged.
                Assert.IsType<Solvera2CoreException>(refused.InnerException);
                Assert.Equal(ActivationState.NotActivated, activation.State);
            }
        }
    }
}
