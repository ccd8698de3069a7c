/*
 * Holds the replaceable services the licensing client uses: a factory that builds an API client
 * from options and an HttpClient, a clock, and an offline token handler. Each has a default that a
 * caller can overwrite through its setter.
 */
using Solvera.Licensing.Client.Api;
using System;
using System.Net.Http;

namespace Solvera.Licensing.Client.Services
{
    /// <summary>
    /// Defines all relevant internal services that are used by the licensing client
    /// </summary>
    public sealed class ClientServices : IClientServices
    {
        /// <summary>
        /// Every client the default factory builds has ReadResponseAsString set to true.
        /// </summary>
        public Func<LicensingApiOptions, HttpClient, ILicensingApiClient> LicensingApiClientFactory { get; set; } =
            (options, httpClient) =>
                new LicensingApiClient(options, httpClient)
                {
                    ReadResponseAsString = true
                };

        public IDateTimeProvider DateTimeProvider { get; set; } = new DateTimeProvider();

        public IOfflineActivationTokenHandler OfflineActivationTokenHandler { get; set; } =
            new Solvera2Core.OfflineActivationTokenHandler();
    }
}
