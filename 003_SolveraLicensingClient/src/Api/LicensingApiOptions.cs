/*
 * Immutable settings for LicensingApiClientBase: base URL, tenant, and callbacks for token and
 * nonce. Callbacks are used instead of values so that each request sees the current persisted
 * data. All arguments except the logger factory are required; a null one throws
 * ArgumentNullException.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Solvera.Licensing.Client.Api
{
    public sealed class LicensingApiOptions
    {
        public string LicensingApiUrl { get; }
        public string TenantId { get; }
        public Func<string> GetAccessToken { get; }
        public Func<string> GetApiNonce { get; }
        public Func<string, Task> SetApiNonce { get; }
        public ILoggerFactory LoggerFactory { get; }

        public LicensingApiOptions(
            Uri licensingApiUrl, 
            string tenantId, 
            Func<string> getAccessToken, 
            Func<string> getApiNonce, 
            Func<string, Task> setApiNonce, 
            ILoggerFactory loggerFactory)
        {
            if (licensingApiUrl == null)
            {
                throw new ArgumentNullException(nameof(licensingApiUrl));
            }

            // The URL is normalized to end in a slash; for example, ".../api" becomes ".../api/",
            // while ".../api/" is kept as is.
            LicensingApiUrl = licensingApiUrl.AbsoluteUri.EndsWith("/")
                ? licensingApiUrl.AbsoluteUri
                : licensingApiUrl.AbsoluteUri + "/";
            TenantId = tenantId ?? throw new ArgumentNullException(nameof(tenantId));
            GetAccessToken = getAccessToken ?? throw new ArgumentNullException(nameof(getAccessToken));
            GetApiNonce = getApiNonce ?? throw new ArgumentNullException(nameof(getApiNonce));
            SetApiNonce = setApiNonce ?? throw new ArgumentNullException(nameof(setApiNonce));
            // May be null, which turns off logging in the client.
            LoggerFactory = loggerFactory;
        }
    }
}
