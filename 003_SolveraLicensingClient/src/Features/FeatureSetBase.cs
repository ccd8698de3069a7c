using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Persistence.Models;

namespace Solvera.Licensing.Client.Features
{
    /// <summary>
    /// Basic implementation of a bunch of features. Actual state depends on the current state of activation.
    /// Access is denied to people when the license is not activated or has a bad status.
    /// </summary>
    internal abstract class FeatureSetBase : IFeatureSet
    {
        /// <summary>
        /// Keyed by feature key. SetFeatures replaces it wholesale; it is never edited in place.
        /// </summary>
        private Dictionary<string, ActivationFeature> _features;

        public abstract Task Checkout(string key, long amount);
        public abstract Task Return(string key, long amount);
        public abstract Task TrackUsage(string key);

        protected FeatureSetBase(IEnumerable<FeatureStateData> features)
        {
            SetFeatures(features);
        }

        protected void SetFeatures(IEnumerable<FeatureStateData> features)
        {
            // ToDictionary throws on a duplicate or null key, so every feature list must have
            // unique, non-null keys.
            _features = features.ToDictionary(f => f.Key,
                                             f => new ActivationFeature(f));
        }

        public IEnumerator<ActivationFeature> GetEnumerator()
        {
            return _features.Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Returns null for an unknown key instead of throwing.
        /// </summary>
        public ActivationFeature Get(string featureKey)
        {
            if (!_features.TryGetValue(featureKey, out var feature))
            {
                return null;
            }

            return feature;
        }

        public override string ToString()
        {
            return string.Join(System.Environment.NewLine, _features.Values.Select(v => v));
        }
    }
}
