/*
 * Shared request and response hooks for the licensing API client. Before a request is sent, the
 * base URL is joined to the path, and tenant, version, trace, nonce and bearer headers are added.
 * Token and nonce values are read from LicensingApiOptions delegates on each call. After the
 * response arrives, a server-issued nonce is stored back through the same options, so the next
 * request carries the latest nonce.
 */
using System;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Newtonsoft.Json.Serialization;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Api
{
    public abstract class LicensingApiClientBase
    {
        private const string NonceHeader = "N-Nonce";
        private const string TenantHeader = "N-TenantId";
        private const string LibraryHeader = "N-Lib-Version";
        private const string ApiVersionHeader = "N-Api-Version";
        private const string LoggingScopeHeader = "N-Trace-Id";
        /// <summary>
        /// Fixed API version, sent in the version header on every request.
        /// </summary>
        private const string ApiVersion = "2024-11-07";

        private readonly LicensingApiOptions _options;
        private readonly ILogger _logger;

        protected LicensingApiClientBase(LicensingApiOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
            // The logger is null when no factory is configured, so every log call below uses
            // null-conditional access.
            _logger = options.LoggerFactory?.CreateLogger<LicensingApiClient>();
        }

        /// <summary>
        /// Enums without explicit member names serialize as camelCase strings; for example,
        /// LeaseExpired becomes "leaseExpired".
        /// </summary>
        protected static void UpdateJsonSerializerSettings(JsonSerializerSettings settings)
        {
            settings.Converters.Add(new StringEnumConverter
            {
                NamingStrategy = new CamelCaseNamingStrategy()
            });
        }

        protected Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, StringBuilder urlBuilder, CancellationToken cancellationToken)
        {
            // LicensingApiOptions guarantees a trailing slash, so prefixing the base to a relative
            // path such as "activation" never loses the separator.
            urlBuilder.Insert(0, _options.LicensingApiUrl);
            return Task.FromResult(true);
        }

        protected Task PrepareRequestAsync(HttpClient client, HttpRequestMessage request, string url, CancellationToken cancellationToken)
        {
            // A new GUID per request is sent as the trace header and used as the log scope;
            // ProcessResponseAsync reads it back to tag response logs.
            var loggingScope = Guid.NewGuid().ToString();
            
            request.Headers.Add(TenantHeader, _options.TenantId);
            request.Headers.Add(ApiVersionHeader, ApiVersion);
            request.Headers.Add(LoggingScopeHeader, loggingScope);
            
            _logger?.LogDebug("[{LoggingScope}] Request {Method} {Url}", loggingScope, request.Method, url);

            // The nonce is optional: when nothing is stored yet, the request goes out without the
            // nonce header.
            var apiNonce = _options.GetApiNonce();

            if (!string.IsNullOrEmpty(apiNonce))
            {
                request.Headers.Add(NonceHeader, apiNonce);

                _logger?.LogDebug("[{LoggingScope}] Using Nonce {Nonce}", loggingScope, apiNonce);
            }

            // The Authorization header is added only when a token is stored, so unauthenticated
            // calls such as a first activation send none.
            var accessToken = _options.GetAccessToken();

            if (!string.IsNullOrEmpty(accessToken))
            {
                request.Headers.Add("Authorization", "Bearer " + accessToken);
            }

            request.Headers.Add(LibraryHeader, LibVersionProvider.Current);

            return Task.FromResult(true);
        }

        protected async Task ProcessResponseAsync(HttpClient client, HttpResponseMessage response, CancellationToken cancellationToken)
        {
            // Recovers the trace id that PrepareRequestAsync attached to the originating request.
            var loggingScope = response.RequestMessage?.Headers.GetValues(LoggingScopeHeader).FirstOrDefault();
            
            if (response.Headers.TryGetValues(NonceHeader, out var nonceValues))
            {
                var newNonce = nonceValues.FirstOrDefault();
                
                _logger?.LogDebug("[{LoggingScope}] Received new Nonce from the server: {Nonce}", loggingScope, newNonce);

                // Only the first header value is persisted; a response without the header leaves
                // the stored nonce unchanged.
                await _options.SetApiNonce(newNonce);
            }
        }
    }
}
