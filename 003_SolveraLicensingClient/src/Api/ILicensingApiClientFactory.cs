/*
 * Builds an API client whose credentials come from one activation's persistence.
 */
using Solvera.Licensing.Client.Persistence;

namespace Solvera.Licensing.Client.Api
{
    internal interface ILicensingApiClientFactory
    {
        ILicensingApiClient GetClientForActivation(IPersistence activationPersistence);
    }
}
