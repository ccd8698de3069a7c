/*
 * Enumerable activation features, looked up by key, with checkout and return of amounts plus usage
 * tracking.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solvera.Licensing.Client.States;

namespace Solvera.Licensing.Client
{
    public interface IFeatureSet : IEnumerable<ActivationFeature>
    {
        ActivationFeature Get(string featureKey);
        Task Checkout(string key, long amount);
        Task Return(string key, long amount);
        Task TrackUsage(string key);
    }
}
