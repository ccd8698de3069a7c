using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using System.Xml.Linq;
using Newtonsoft.Json.Linq;
using OrionLib.Interfaces;
using OrionLib.Properties;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Exceptions;
using Xunit;
using ActivationState = OrionLib.Interfaces.ActivationState;

namespace Security.Tests
{
    [Collection(StandInServerCollection.Name)]
    public class OrionLicensingTests
    {
        private static string LicenseFile(string name) => Path.Combine(OrionWorkFolder.LicenseFolder, name + ".lc");

        [Fact]
        public void ProductsAreListedSortedWithTheirIds()
        {
            using (new OrionWorkFolder())
            {
                var com = new OrionLicensingCOM();
                com.GetProducts(out var products, out var size);

                Assert.Equal(13, size);
                Assert.Equal(products.OrderBy(p => p, StringComparer.Ordinal), products);
                Assert.Contains("Prod_Tools_SV", products);
                Assert.All(products, p => Assert.StartsWith("prod_", com.GetProductIdFromName(p)));
                Assert.Equal("prod_paint", com.GetProductIdFromName("Prod_Paint"));
            }
        }

        [Fact]
        public void InitializeByKeyOrIdStartsNotActivated()
        {
            using (new OrionWorkFolder())
            {
                var byKey = new OrionLicensingCOM();
                byKey.Initialize("Prod_Paint", OrionWorkFolder.LicenseFolder);
                Assert.Equal(ActivationState.NotActivated, byKey.State);
                Assert.Equal("Prod_Paint", byKey.ProductName);
                Assert.Equal("prod_paint", byKey.ProductId);
                Assert.True(File.Exists(LicenseFile("Prod_Paint")));

                var byId = new OrionLicensingCOM();
                byId.InitializeWithProductId("prod_weigh", OrionWorkFolder.LicenseFolder);
                Assert.Equal(ActivationState.NotActivated, byId.State);
                Assert.Equal("prod_weigh", byId.ProductName);
                Assert.Equal("prod_weigh", byId.ProductId);
                Assert.True(File.Exists(LicenseFile("prod_weigh")));

                Assert.Throws<ArgumentException>(() => new OrionLicensingCOM().Initialize("Prod_Unknown", OrionWorkFolder.LicenseFolder));
                Assert.Throws<ArgumentException>(() => new OrionLicensingCOM().Initialize("Prod_Paint", "missing-folder"));
            }
        }

        [Fact]
        public async Task OnlineActivationIsRefusedAndTheStateStays()
        {
            using (new OrionWorkFolder())
            {
                var com = new OrionLicensingCOM();
                com.Initialize("Prod_Ticket", OrionWorkFolder.LicenseFolder);

                var error = Assert.Throws<LicensingApiException<ApiError>>(() => com.Activate("CODE-1"));
                Assert.Equal("request.refused", error.Result.ErrorCode);
                Assert.Contains("prod_ticket", error.Result.Message);
                Assert.Equal(ActivationState.NotActivated, com.State);

                var stored = await new OrionLicensing.EncryptedFileActivationStorage(LicenseFile("Prod_Ticket")).Load();
                Assert.False(string.IsNullOrEmpty(stored.ApiNonce));
                Assert.DoesNotContain(stored.ApiNonce, Encoding.UTF8.GetString(File.ReadAllBytes(LicenseFile("Prod_Ticket"))));
            }
        }

        [Fact]
        public async Task OfflineRequestKeepsItsKeyAndUnsignedResponsesAreRefused()
        {
            using (new OrionWorkFolder())
            {
                var com = new OrionLicensingCOM();
                com.Initialize("Prod_Sort", OrionWorkFolder.LicenseFolder);

                var first = com.GenerateOfflineActivationRequestToken("CODE-1", "metadata");
                Assert.StartsWith("001", first);
                var key = (await new OrionLicensing.EncryptedFileActivationStorage(LicenseFile("Prod_Sort")).Load()).OfflineActivationEncryptionKey;
                Assert.False(string.IsNullOrEmpty(key));

                com.GenerateOfflineActivationRequestToken("CODE-1");
                Assert.Equal(key, (await new OrionLicensing.EncryptedFileActivationStorage(LicenseFile("Prod_Sort")).Load()).OfflineActivationEncryptionKey);

                var unsigned = "001" + Convert.ToBase64String(new byte[512]);
                Assert.Equal("Provided token is invalid", Assert.Throws<ActivationException>(() => com.ActivateOffline(unsigned)).Message);
                var wrongVersion = Assert.Throws<ActivationException>(() => com.ActivateOffline("002" + Convert.ToBase64String(new byte[512])));
                Assert.IsType<InvalidOperationException>(wrongVersion.InnerException);
                Assert.Equal(ActivationState.NotActivated, com.State);
            }
        }

        [Fact]
        public void OfflineRequestCarriesTheStateMetadata()
        {
            var placeholder = PrivateSettings.Default.Public_Key;
            using (var rsa = new RSACryptoServiceProvider(2048))
            using (new OrionWorkFolder())
            {
                PrivateSettings.Default["Public_Key"] = Modulus(rsa);
                try
                {
                    var com = new OrionLicensingCOM();
                    com.Initialize("Prod_Monitor", OrionWorkFolder.LicenseFolder);
                    var payload = DecryptRequestToken(com.GenerateOfflineActivationRequestToken("CODE-7", "app-state"), rsa);

                    Assert.Equal("CODE-7", (string)payload["ActivationCode"]);
                    Assert.Equal("prod_monitor", (string)payload["ProductId"]);
                    Assert.Equal("app-state", (string)payload["AppStateMetadata"]);
                    Assert.Null((string)payload["SeatName"]);
                }
                finally
                {
                    PrivateSettings.Default["Public_Key"] = placeholder;
                }
            }
        }

        /// <summary>
        /// The key's public modulus in base64url, as the settings and options carry it.
        /// </summary>
        internal static string Modulus(RSACryptoServiceProvider rsa) =>
            Convert.ToBase64String(rsa.ExportParameters(false).Modulus).TrimEnd('=').Replace('+', '-').Replace('/', '_');

        /// <summary>
        /// Reads a request token with the private half of the test's own key: "001", then the RSA
        /// encrypted AES key, then the AES encrypted payload, each in base64.
        /// </summary>
        internal static JObject DecryptRequestToken(string token, RSACryptoServiceProvider rsa)
        {
            var keyPart = token.Substring(3, 344);
            var aesKey = rsa.Decrypt(Convert.FromBase64String(keyPart), true);
            using (var aes = Aes.Create())
            {
                aes.Key = aesKey;
                aes.IV = Enumerable.Repeat((byte)32, 16).ToArray();
                var data = Convert.FromBase64String(token.Substring(3 + 344));
                var plain = aes.CreateDecryptor().TransformFinalBlock(data, 0, data.Length);
                return JObject.Parse(Encoding.UTF8.GetString(plain));
            }
        }

        [Fact]
        public void SeatOperationsAreRefusedWhileNotActivated()
        {
            using (new OrionWorkFolder())
            {
                var com = new OrionLicensingCOM();
                com.Initialize("Prod_Guardian", OrionWorkFolder.LicenseFolder);

                Assert.Throws<IllegalActivationOperationException>(() => com.Deactivate());
                Assert.Throws<IllegalActivationOperationException>(() => com.DeactivateOffline());
                Assert.Throws<IllegalActivationOperationException>(() => com.Refresh());
                Assert.Throws<IllegalActivationOperationException>(() => com.RefreshOffline("token"));
                Assert.Throws<IllegalActivationOperationException>(() => com.PullRemoteState());
                Assert.Throws<IllegalActivationOperationException>(() => com.AddToFeature("pool", 1));
                Assert.Throws<IllegalActivationOperationException>(() => com.RemoveFromFeature("pool", 1));
                Assert.Throws<IllegalActivationOperationException>(() => com.GetActivationEntitlement());

                com.GetFeatures(out var features, out var featureCount);
                com.GetAttributes(out var attributes, out var attributeCount);
                Assert.Empty(features);
                Assert.Equal(0, featureCount);
                Assert.Empty(attributes);
                Assert.Equal(0, attributeCount);
                Assert.Equal(0, com.ActivationDate);
                Assert.Equal(0, com.LeaseExpiry);
                Assert.Equal(0, com.EntitlementExpiryDate);
                Assert.Equal(string.Empty, com.EntitlementId);
            }
        }

        [Fact]
        public void ConfigurationIsWrittenOnceAndReadBackOnEveryStart()
        {
            using (new OrionWorkFolder(apiUrl: null))
            {
                new OrionLicensingCOM();
                var written = XDocument.Load(OrionWorkFolder.ConfigFile).Descendants("Setting")
                    .ToDictionary(s => (string)s.Attribute("Name"), s => (string)s.Element("Value"));
                Assert.Equal(new[] { "Http_Logging", "Licensing_Api_URL", "Log_Level" }, written.Keys.OrderBy(k => k));

                OrionWorkFolder.WriteConfig("http://localhost:1/", "False");
                var com = new OrionLicensingCOM();
                com.Initialize("Prod_Process", OrionWorkFolder.LicenseFolder);
                Assert.Throws<HttpRequestException>(() => com.Activate("CODE-1"));
            }
        }

        [Fact]
        public void HttpLoggingWritesRequestsAndResponses()
        {
            var logFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Selvera\SelreRa");
            var log = Path.Combine(logFolder, $"{Environment.UserName}_httplog.txt");
            var created = !Directory.Exists(logFolder);
            Directory.CreateDirectory(logFolder);
            try
            {
                using (new OrionWorkFolder())
                {
                    File.Delete(log);
                    OrionWorkFolder.WriteConfig(StandInServer.Url, "True");
                    var com = new OrionLicensingCOM();
                    com.Initialize("Prod_Fleet_Viewer", OrionWorkFolder.LicenseFolder);
                    Assert.ThrowsAny<LicensingApiException>(() => com.Activate("CODE-LOGGED"));

                    var text = File.ReadAllText(log);
                    Assert.Contains("CODE-LOGGED", text);
                    Assert.Contains("request.refused", text);
                }
            }
            finally
            {
                File.Delete(log);
                if (created)
                {
                    Directory.Delete(logFolder);
                }
            }
        }
    }
}
