/*
 * Creates API clients bound to one activation. Tenant, URL and logging come from
 * ActivationOptions, while token and nonce are tied live to the given persistence. Construction
 * itself is delegated to the configurable service factory.
 */
using System;
using Solvera.Licensing.Client.Options;
using Solvera.Licensing.Client.Persistence;

namespace Solvera.Licensing.Client.Api
{
    internal sealed class LicensingApiClientFactory : ILicensingApiClientFactory
    {
        private readonly ActivationOptions _options;

        public LicensingApiClientFactory(ActivationOptions options)
        {
            _options = options ?? throw new ArgumentNullException(nameof(options));
        }


        public ILicensingApiClient GetClientForActivation(IPersistence activationPersistence)
        {
            // The lambdas read persistence at call time, so tokens and nonces saved after the
            // client was created are still used.
            var apiOptions = new LicensingApiOptions(
                licensingApiUrl: _options.OnlineActivationOptions.LicensingApiUrl,
                tenantId: _options.TenantId,
                getAccessToken: () => activationPersistence.AccessToken,
                getApiNonce: () => activationPersistence.ApiNonce,
                setApiNonce: activationPersistence.SetApiNonce,
                loggerFactory: _options.LoggerFactory);

            // A new HttpClient is obtained from the options factory for each client created.
            return _options.Services.LicensingApiClientFactory(
                apiOptions, 
                _options.OnlineActivationOptions.HttpClient());
        }
    }
}
