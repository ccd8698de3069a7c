/*
 * Replaceable dependencies. The API client factory delegate receives options and an HttpClient and
 * is invoked by LicensingApiClientFactory.GetClientForActivation.
 */
using System;
using System.Net.Http;
using Solvera.Licensing.Client.Api;

namespace Solvera.Licensing.Client.Services
{
    public interface IClientServices
    {
        Func<LicensingApiOptions, HttpClient, ILicensingApiClient> LicensingApiClientFactory { get; set; }
        
        IDateTimeProvider DateTimeProvider { get; set; }
        
        IOfflineActivationTokenHandler OfflineActivationTokenHandler { get; set; }

    }

}
