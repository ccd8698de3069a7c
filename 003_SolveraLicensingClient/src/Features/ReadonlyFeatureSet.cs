/*
 * Exposes a fixed list of features and refuses every changing operation. The features come either
 * from a given sequence or from persistence. The state passed in is reported in the exception that
 * Checkout, Return and TrackUsage throw.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Exceptions;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Features
{
    /// <summary>
    /// Read only set of features not allowing to checkout and return features. Returned when activation is in the non-active state.
    /// </summary>
    internal sealed class ReadonlyFeatureSet : FeatureSetBase
    {
        private readonly ActivationState _state;

        public ReadonlyFeatureSet(ActivationState state, IPersistence persistence) : base(GetFeaturesFromPersistence(persistence))
        {
            _state = state;
        }

        public ReadonlyFeatureSet(ActivationState state, IEnumerable<FeatureStateData> features) : base(features)
        {
            _state = state;
        }

        public override Task Checkout(string key, long amount)
        {
            // The exception is thrown directly rather than stored in a returned Task, so it
            // surfaces at the call itself, before any await.
            throw new IllegalActivationOperationException(_state);
        }

        public override Task Return(string key, long amount)
        {
            throw new IllegalActivationOperationException(_state);
        }

        public override Task TrackUsage(string key)
        {
            throw new IllegalActivationOperationException(_state);
        }

        private static IEnumerable<FeatureStateData> GetFeaturesFromPersistence(IPersistence persistence)
        {
            // Unlike the active set, a missing state or missing feature list gives an empty set
            // here, not an exception. A null persistence still throws NullReferenceException.
            return persistence.State?.Features ?? ArrayHelper.Empty<FeatureStateData>();
        }
    }
}
