using System;
using System.Net.Http;
using JetBrains.Annotations;

namespace Solvera.Licensing.Client.Options
{
    public sealed class OnlineActivationOptions
    {
        /// <summary>
        /// Backend Api url of the Solvera Licensing Api.
        /// </summary>        
        public Uri LicensingApiUrl { get; }
        /// <summary>
        /// A method that creates implicitly and reuses http client. Consider specifying a client that suits your needs. For example a client that can close connections that are over 50 seconds long.
        ///
        /// Consider using PooledConnectionLifetime in .net 2.1 or DefaultProxyCredentials property if available.
        /// This has been extracted to a delegate because there appear to be DNS requests made whenever a HttpClient object is reused even though they are not visible on HTTP level.
        /// This delegate is called only once to store an instance of HTTP client to reuse it for client lifetime.
        /// </summary>        
        [PublicAPI]
        public Func<HttpClient> HttpClient { get; }

        /// <exception cref="ArgumentNullException">When <paramref name="licensingApiUrl"/> or <paramref name="httpClient"/> is null</exception>
        public OnlineActivationOptions(Uri licensingApiUrl,
                                       Func<HttpClient> httpClient)
        {
            // Both checks run before any assignment, so no half-filled instance exists. The URL is
            // checked first, so when both are missing the error names licensingApiUrl.
            if (licensingApiUrl == null)
            {
                throw new ArgumentNullException(nameof(licensingApiUrl));
            }
            if (httpClient == null)
            {
                throw new ArgumentNullException(nameof(httpClient));
            }

            LicensingApiUrl = licensingApiUrl;
            // Only the factory delegate is stored; no HttpClient is created here.
            HttpClient = httpClient;
        }
    }
}
