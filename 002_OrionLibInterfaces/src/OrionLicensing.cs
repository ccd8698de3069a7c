/*
 * Holds the licensing state for one product and performs the asynchronous operations behind the
 * blocking wrappers. The constructor loads configuration, picks an HttpClient with or without
 * request logging, and builds the logger. InitializeAsync or InitializeWithProductIdAsync must run
 * before any other operation, because they create _activation with the tenant, API address, RSA
 * key and an encrypted license file. Every later operation first reloads the persisted state from
 * that file, then calls the library, and logs and rethrows any exception. Nested classes supply
 * the DPAPI-encrypted file storage, the HTTP logging handler and the XML shape of the
 * configuration file.
 */
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using OrionLib.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Runtime.InteropServices;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Persistence.Storage;
using Solvera.Licensing.Client.Utils;

namespace OrionLib.Interfaces
{
    [ComVisible(false)]
    public partial class OrionLicensing : IOrionLicensing
    {
        #region Variables
        /// <summary>
        /// Null until one of the initialize methods runs; every operation dereferences it, so
        /// initialization has to come first.
        /// </summary>
        private Activation _activation;
        private readonly ILoggerFactory _loggerFactory;
        private readonly ILogger<OrionLicensing> _logger;
        /// <summary>
        /// Handed to the library through a factory delegate, so every request from this instance
        /// goes through the same client and, when enabled, the same logging handler.
        /// </summary>
        private readonly HttpClient _httpClient;
        #endregion


        #region Properties
        /// <summary>
        /// Library enums are converted into the local enums by name. Without an activation, State
        /// parses "0" and the others parse "-1". Enum.Parse accepts numeric strings, so these yield
        /// the values 0 and -1 even when no member is defined for them.
        /// </summary>
        public ActivationState State => (ActivationState)Enum.Parse(typeof(ActivationState), _activation?.State.ToString() ?? "0");
        public ActivationMode Mode => (ActivationMode)Enum.Parse(typeof(ActivationMode), _activation?.Info?.Mode.ToString() ?? "-1");
        public ActivationMethod Method => (ActivationMethod)Enum.Parse(typeof(ActivationMethod), _activation?.Info.ActivationMethod.ToString() ?? "-1");
        public string ActivationId => _activation?.Info?.Id ?? string.Empty;
        public string LocalStorageId => _activation?.Info?.LocalStorageId ?? string.Empty;
        public string EntitlementId => _activation?.Info?.Entitlement?.Id ?? string.Empty;
        public EntitlementState EntitlementStatus => (EntitlementState)Enum.Parse(typeof(EntitlementState), _activation?.Info?.Entitlement?.Status.ToString() ?? "-1");
        public string ProductId => _activation?.Info?.ProductId ?? string.Empty;
        public string SeatId => _activation?.Info?.SeatId ?? string.Empty;
        public string SeatName => _activation?.Info?.SeatName ?? string.Empty;
        /// <summary>
        /// Dates fall back to default(DateTimeOffset), the minimum value, when there is no
        /// activation or no value.
        /// </summary>
        public DateTimeOffset ActivationDate => _activation?.Info?.Activated ?? default(DateTimeOffset);
        public DateTimeOffset LastLease => _activation?.Info?.LastLease ?? default(DateTimeOffset);
        public DateTimeOffset LeaseExpiry => _activation?.Info?.LeaseExpiry ?? default(DateTimeOffset);
        public DateTimeOffset EntitlementExpiryDate => _activation?.Info?.Entitlement?.EntitlementExpiry ?? default(DateTimeOffset);
        public DateTimeOffset EntitlementGracePeriodExpiryDate => _activation?.Info?.Entitlement?.GracePeriodExpiry ?? default(DateTimeOffset);
        #endregion


        #region Initialization
        public OrionLicensing()
        {
            // Sets TLS 1.2 for the whole process through ServicePointManager, before any request
            // is sent.
            System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
            // Has to run first: the two settings read next may be overridden by the configuration
            // file.
            LoadConfiguration();
            // Request logging is on only when Http_Logging reads "true" in any letter case; any
            // other text gives a plain client.
            _httpClient = GlobalSettings.Default.Properties["Http_Logging"].DefaultValue.ToString().ToLower().Equals("true") ?
                new HttpClient(new LoggingHandler(new HttpClientHandler())) :
                new HttpClient();
            // Log_Level must be a LogLevel name or number, e.g. "Warning"; any other value throws
            // here and construction fails.
            _loggerFactory = new LoggerFactory().AddConsole((LogLevel)Enum.Parse(typeof(LogLevel), GlobalSettings.Default.Properties["Log_Level"].DefaultValue.ToString()));
            _logger = _loggerFactory.CreateLogger<OrionLicensing>();
        }

        public async Task InitializeAsync(string ProductKey, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            // Only keys defined in PrivateSettings are accepted. The key is kept as ProductName,
            // and its setting's default value is the product id passed on.
            if (PrivateSettings.Default.Properties[ProductKey] == null)
            {
                throw new ArgumentException($"Invalid product: '{ProductKey}'");
            }

            _product = ProductKey;

            // With key "Prod_X" and the default path, activation data lands in
            // C:\ProgramData\Selvera\Prod_X.lc.
            await InitializeWithProductIdAsync(PrivateSettings.Default.Properties[ProductKey].DefaultValue.ToString(), LicenseFilePath);
        }

        public async Task InitializeWithProductIdAsync(string ProductId, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            try
            {
                // The folder is never created here; it must already exist.
                if (!Directory.Exists(LicenseFilePath))
                {
                    throw new ArgumentException($"Invalid file license path: '{LicenseFilePath}'");
                }

                // _product is set only while still empty. After InitializeAsync the key name is
                // kept; a direct first call uses the product id as the file name.
                if (_product.Length == 0)
                {
                    _product = ProductId;
                }

                // Each call builds a new Activation and replaces the previous one.
                _activation = new Activation(opt =>
                {
                    // Configures a random seat id and online support through the configured API
                    // address and shared HttpClient. It also sets offline support via the tenant's
                    // RSA modulus, a .NET offline token handler, the encrypted file storage and
                    // the logger factory.
                    opt.WithTenant(PrivateSettings.Default.Tenant)
                        .WithProduct(ProductId)
                        .WithRandomSeatId()
                        .WithOnlineActivationSupport(onlineopt => onlineopt.UseLicensingApi(new Uri(GlobalSettings.Default.Properties["Licensing_Api_URL"].DefaultValue.ToString())).UseHttpClientFactory(() => _httpClient))
                        .WithOfflineActivationSupport(offlineopt => offlineopt.UseTenantRsaKeyModulus(PrivateSettings.Default.Public_Key))
                        .ConfigureTestServices(services => services.OfflineActivationTokenHandler = new Solvera.Licensing.Client.OfflineActivation.DotNetOfflineActivationTokenHandler())
                        .UseStorage(new EncryptedFileActivationStorage(Path.Combine(LicenseFilePath, ProductName + ".lc")))
                        .UseLoggerFactory(_loggerFactory)
                        .UseStateTransitionCallback((oldState, newState) =>
                        {
                            // Logged at Warning level, so state changes still appear when
                            // Log_Level is set as high as Warning.
                            _logger.LogWarning($"Activation changed state from '{oldState}' to '{newState.State}'");
                            return Task.CompletedTask;
                        });
                });
                // Runs only after every option is set; if it throws, _activation already refers to
                // the new object.
                await _activation.Initialize();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region Activation
        /// <summary>
        /// Like every operation below, this first reloads the persisted state. The library then
        /// acts on the current file contents, including changes written by another instance while
        /// it held the shared mutex.
        /// </summary>
        public async Task ActivateAsync(string ActivationCode)
        {
            try
            {
                await PullPersistedStateAsync();
                await _activation.ActivateWithCode(ActivationCode);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task<bool> DeactivateAsync()
        {
            try
            {
                await PullPersistedStateAsync();
                return (bool)await _activation.Deactivate();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task<string> GenerateOfflineActivationRequestTokenAsync(string ActivationCode, string StateMetadata = null)
        {
            try
            {
                await PullPersistedStateAsync();
                // StateMetadata is forwarded by parameter name; the library produces the returned
                // token text.
                return await _activation.GenerateOfflineActivationRequestToken(ActivationCode, stateMetadata: StateMetadata);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task<string> ActivateOfflineAsync(string OfflineActivationResponseToken)
        {
            try
            {
                await PullPersistedStateAsync();
                return await _activation.ActivateOffline(OfflineActivationResponseToken);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task<string> DeactivateOfflineAsync()
        {
            try
            {
                await PullPersistedStateAsync();
                return await _activation.DeactivateOffline();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region State
        /// <summary>
        /// Loads the local state first, then asks the server for its current state.
        /// </summary>
        public async Task PullRemoteStateAsync()
        {
            try
            {
                await PullPersistedStateAsync();
                await _activation.PullRemoteState();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        /// <summary>
        /// Reloads _activation from the encrypted license file; every other operation calls this
        /// before doing its work.
        /// </summary>
        public async Task PullPersistedStateAsync()
        {
            try
            {
                await _activation.PullPersistedState();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region Life cycle
        public async Task<bool> RefreshAsync()
        {
            try
            {
                await PullPersistedStateAsync();
                return (bool)await _activation.RefreshLease();
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task RefreshOfflineAsync(string OfflineRefreshToken)
        {
            try
            {
                await PullPersistedStateAsync();
                await _activation.RefreshLeaseOffline(OfflineRefreshToken);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region Features
        public async Task AddToFeatureAsync(string FeatureKey, int Amount)
        {
            try
            {
                await PullPersistedStateAsync();
                // Checkout takes Amount for the given feature key; RemoveFromFeatureAsync passes
                // the same arguments to Return.
                await _activation.Features.Checkout(FeatureKey, Amount);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        public async Task RemoveFromFeatureAsync(string FeatureKey, int Amount)
        {
            try
            {
                await PullPersistedStateAsync();
                await _activation.Features.Return(FeatureKey, Amount);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region Entitlements
        public async Task<ActivationEntitlementModel> GetActivationEntitlementAsync()
        {
            try
            {
                await PullPersistedStateAsync();
                // Converted so callers get non-null strings and plain tick values instead of
                // library types.
                var entitlement = await _activation.GetActivationEntitlement();

                return ConvertToActivationEntitlementModelStruct(entitlement);
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }
        #endregion


        #region Product
        /// <summary>
        /// The "Global\" prefix places the mutex in the machine-wide namespace, so every session
        /// shares it. It is created unowned with the ACL from MutexSecInit, and _createdNew records
        /// whether this process created it.
        /// </summary>
        static Mutex _mutex = new Mutex(false, "Global\\OrionMutex", out _createdNew, MutexSecInit());
        private static bool _createdNew;

        /// <summary>
        /// Empty until initialization; it also names the license file.
        /// </summary>
        private string _product = string.Empty;
        public string ProductName => _product ?? string.Empty;
        #endregion


        #region Other
        [ComVisible(false)]
        public class EncryptedFileActivationStorage : IActivationStorage
        {
            /// <summary>
            /// Full path of the license file, also exposed as StorageId.
            /// </summary>
            private readonly string _filePath;

            public string StorageId => _filePath;

            public EncryptedFileActivationStorage(string filePath)
            {
                try
                {
                    // Opening with OpenOrCreate proves the path is usable and leaves an empty file
                    // if none existed. Any failure is rethrown as an IOException carrying the
                    // cause.
                    using (File.Open(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite))
                    {
                    }
                }
                catch (Exception ex)
                {
                    throw new IOException($"Provided file path '{filePath}' for storing activation data is invalid [{ex.GetType().Name}]", ex);
                }
                _filePath = filePath;
            }

            public Task<PersistentData> Load()
            {
                // A missing file means no stored activation, so fresh data is returned.
                if (!File.Exists(_filePath))
                {
                    return Task.FromResult(new PersistentData());
                }

                // Reads the file, decrypts it and parses UTF-8 JSON with the library's options. An
                // emptied file decrypts to zero bytes and parses to null, which is replaced by
                // fresh data below.
                var data = JsonConvert.DeserializeObject<PersistentData>(Encoding.UTF8.GetString(Unprotect(File.ReadAllBytes(_filePath))), JsonOptions.Default);

                return Task.FromResult(data ?? new PersistentData());
            }

            public Task Save(PersistentData persistentData)
            {
                // Stored as indented JSON, UTF-8 encoded and encrypted, overwriting the whole
                // file.
                string data = JsonConvert.SerializeObject(persistentData, Newtonsoft.Json.Formatting.Indented, JsonOptions.Default);

                File.WriteAllBytes(_filePath, Protect(Encoding.UTF8.GetBytes(data)));

                return Task.FromResult(true);
            }

            public Task Clear()
            {
                if (File.Exists(_filePath))
                {
                    // Empties the file rather than deleting it; Load then returns fresh data
                    // through the zero-length path.
                    File.WriteAllText(_filePath, string.Empty);
                }

                return Task.FromResult(true);
            }

            private static byte[] Protect(byte[] data)
            {
                try
                {
                    int length = data.Length;
                    // Zero-length data passes through unencrypted, so an empty file stays empty.
                    // DPAPI at machine scope lets any account on this machine decrypt the file,
                    // but not another machine. Unprotect must use the same entropy bytes.
                    return length.Equals(0) ? data : ProtectedData.Protect(data, Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER"), DataProtectionScope.LocalMachine);
                }
                catch (CryptographicException ex)
                {
                    // Cryptographic failures surface as ArgumentException with the original
                    // exception as inner.
                    throw new ArgumentException($"Unable to encrypt license file [{ex.GetType().Name}]", ex);
                }
            }

            private static byte[] Unprotect(byte[] data)
            {
                try
                {
                    int length = data.Length;
                    // Fails when the file was written on another machine or with different
                    // entropy, because DPAPI machine scope ties the data to this machine.
                    return length.Equals(0) ? data : ProtectedData.Unprotect(data, Encoding.UTF8.GetBytes("ENTROPY_PLACEHOLDER"), DataProtectionScope.LocalMachine);
                }
                catch (CryptographicException ex)
                {
                    throw new ArgumentException($"Unable to decrypt license file [{ex.GetType().Name}]", ex);
                }
            }
        }

        #region Logging
        [ComVisible(false)]
        public class LoggingHandler : DelegatingHandler
        {
            public LoggingHandler(HttpMessageHandler innerHandler)
                : base(innerHandler)
            {
            }

            /// <summary>
            /// Appends one record per request to "&lt;user&gt;_httplog.txt" in Selvera\SelreRa
            /// under the common application data folder. The timestamp is the UTC time of day only,
            /// without the date. The request and its body are written before sending and the
            /// response afterwards, all while the file is open.
            /// </summary>
            protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
            {
                HttpResponseMessage response;
                using (StreamWriter outputFile = new StreamWriter(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"Selvera\SelreRa", $"{Environment.UserName}_httplog.txt"), true))
                {
                    outputFile.WriteLine($"Timestamp: {DateTime.UtcNow.TimeOfDay}");
                    outputFile.WriteLine("Request:");
                    outputFile.WriteLine(request.ToString());
                    if (request.Content != null)
                    {
                        outputFile.WriteLine(await request.Content.ReadAsStringAsync());
                    }

                    outputFile.WriteLine();

                    // The inner handler sends the request; if it throws, the request part is
                    // already written and no response part follows.
                    response = await base.SendAsync(request, cancellationToken);

                    outputFile.WriteLine("Response:");
                    outputFile.WriteLine(response.ToString());
                    if (response.Content != null)
                    {
                        outputFile.WriteLine(await response.Content.ReadAsStringAsync());
                    }

                    outputFile.WriteLine("----------------------------------------------------------------------------------");
                }

                return response;
            }
        }
        #endregion

        #region Configuration
        [ComVisible(false)]
        public class OrionConfiguration
        {
            public OrionConfiguration()
            {
                Settings = new List<Setting>();
            }

            public List<Setting> Settings { get; set; }
        }

        [ComVisible(false)]
        public class Setting
        {
            public Setting()
            {
            }

            [XmlAttribute]
            public string Name { get; set; }
            [XmlElement]
            public string Value { get; set; }
        }
        #endregion
        #endregion
    }
}
