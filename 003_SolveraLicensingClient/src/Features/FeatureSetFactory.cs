/*
 * Chooses the feature set for an activation state. Uninitialized and not-activated activations get
 * an empty read-only set. Lease-expired and entitlement-not-active ones get a read-only set of the
 * stored features. Only an active activation gets a set that can check out and return features.
 */
using System;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Concurrency;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Features
{
    internal static class FeatureSetFactory
    {
        public static IFeatureSet GetFeatureSetForState(ActivationState state, 
                                                        ILicensingApiClientFactory apiClientFactory, 
                                                        IPersistence persistence,
                                                        IActivationOperationLock activationOperationLock)
        {
            switch (state)
            {
                case ActivationState.Uninitialized:
                case ActivationState.NotActivated:
                    return new ReadonlyFeatureSet(state, ArrayHelper.Empty<Persistence.Models.FeatureStateData>());
                case ActivationState.LeaseExpired:
                case ActivationState.EntitlementNotActive:
                    return new ReadonlyFeatureSet(state, persistence);
                case ActivationState.Active:
                    return new ActiveFeatureSet(apiClientFactory, persistence, activationOperationLock);
                default:
                    // Any other enum value fails with ArgumentOutOfRangeException rather than
                    // falling back to some set.
                    throw new ArgumentOutOfRangeException(nameof(state), state, null);
            }
        }
    }
}
