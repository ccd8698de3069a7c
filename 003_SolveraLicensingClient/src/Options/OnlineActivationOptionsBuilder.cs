using System;
using System.Net.Http;
using JetBrains.Annotations;

namespace Solvera.Licensing.Client.Options
{
    /// <summary>
    /// Only collects values; nothing is checked until Build.
    /// </summary>
    public sealed class OnlineActivationOptionsBuilder
    {
        private Uri _licensingApiUri;
        private Func<HttpClient> _httpClient;


        /// <summary>
        /// Specifies the url of the Api Client.
        /// </summary>
        /// <param name="licensingApiUri">Backend Api url of the Solvera Licensing Api.</param>
        [PublicAPI]
        public OnlineActivationOptionsBuilder UseLicensingApi(Uri licensingApiUri)
        {
            _licensingApiUri = licensingApiUri;
            return this;
        }

        /// <summary>
        /// A method that creates implicitly and reuses http client. Consider specifying a client that suits your needs. For example a client that can close connections that are over 50 seconds long.
        ///
        /// Consider using PooledConnectionLifetime in .net 2.1 or DefaultProxyCredentials property if available.
        /// This has been extracted to a delegate because there appear to be DNS requests made whenever a HttpClient object is reused even though they are not visible on HTTP level.
        /// This delegate is called only once to store an instance of HTTP client to reuse it for client lifetime.
        /// </summary>
        [PublicAPI]
        public OnlineActivationOptionsBuilder UseHttpClientFactory(Func<HttpClient> httpClient)
        {
            // The factory is stored, not invoked, so no HttpClient exists yet.
            _httpClient = httpClient;
            return this;
        }

        /// <summary>
        /// Constructor internal to prevent from instantiating them directly if not needed
        /// </summary>
        internal OnlineActivationOptionsBuilder()
        {

        }

        /// <summary>
        /// Constructs online activation options from the passed parameters
        /// </summary>        
        internal OnlineActivationOptions Build()
        {
            // Throws ArgumentNullException when the API URL or the HTTP client factory is missing.
            // The URL is checked first, so a builder missing both reports the URL.
            return new OnlineActivationOptions(_licensingApiUri,
                                               _httpClient);
        }
    }
}
