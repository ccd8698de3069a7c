/*
 * Lets features be checked out, returned and have their usage tracked through the licensing API
 * while the activation is active. Every operation runs while holding the activation operation
 * lock. Checkout and Return read the stored state, merge the feature state the server returns into
 * it, save it through persistence, and rebuild the in-memory features from it. TrackUsage only
 * calls the API and changes no local state.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Solvera.Licensing.Client.Api;
using Solvera.Licensing.Client.Concurrency;
using Solvera.Licensing.Client.Persistence;
using Solvera.Licensing.Client.Persistence.Models;
using Solvera.Licensing.Client.Utils;

namespace Solvera.Licensing.Client.Features
{
    /// <summary>
    /// Fully functional feature set available only while the activation is in the Active state. Allows to checkout/return features
    /// </summary>
    internal class ActiveFeatureSet : FeatureSetBase
    {
        private readonly ILicensingApiClientFactory _apiClientFactory;
        private readonly IActivationOperationLock _activationOperationLock;
        private readonly IPersistence _persistence;

        /// <summary>
        /// The client is requested from the factory on each access, using the current persistence,
        /// instead of being kept in a field.
        /// </summary>
        private ILicensingApiClient ApiClient => _apiClientFactory.GetClientForActivation(_persistence);

        public ActiveFeatureSet(ILicensingApiClientFactory apiClientFactory,
                                IPersistence persistence,
                                IActivationOperationLock activationOperationLock) : base(GetFeaturesFromPersistence(persistence))
        {
            _apiClientFactory = apiClientFactory;
            _activationOperationLock = activationOperationLock;
            _persistence = persistence;
        }

        public override async Task Checkout(string key, long amount)
        {
            await LockAndExecute(async () =>
            {
                // The state is read only after the lock is held, so the update starts from
                // whatever the previous locked operation saved.
                var stateToUpdate = _persistence.State;

                var responseFeatureState = await ApiClient.ActivationFeatures_CheckoutFeatureAsync(new CheckoutFeatureApiRequest
                {
                    Key = key,
                    Amount = amount
                });

                stateToUpdate.UpdateActivationStateFromFeatureState(ModelMapper.CreateFeatureStateDataFromApiModel(responseFeatureState));

                // Saving comes before SetFeatures. If saving throws, the exception propagates and
                // the in-memory features keep their previous values.
                await _persistence.SetState(stateToUpdate);
                SetFeatures(stateToUpdate.Features);
            });
        }

        public override async Task Return(string key, long amount)
        {
            await LockAndExecute(async () =>
            {
                var stateToUpdate = _persistence.State;

                var responseFeatureState = await ApiClient.ActivationFeatures_ReturnFeatureAsync(new ReturnFeatureApiRequest()
                {
                    Key = key,
                    Amount = amount
                });

                stateToUpdate.UpdateActivationStateFromFeatureState(ModelMapper.CreateFeatureStateDataFromApiModel(responseFeatureState));

                await _persistence.SetState(stateToUpdate);
                SetFeatures(stateToUpdate.Features);
            });
        }

        public override async Task TrackUsage(string key)
        {
            await LockAndExecute(async () =>
            {
                await ApiClient.ActivationFeatures_TrackFeatureUsageAsync(new FeatureUsageApiRequest
                {
                    Key = key
                });
            });
        }

        private async Task LockAndExecute(System.Func<Task> action)
        {
            // The wait for the lock cannot be cancelled. The finally block releases the lock even
            // when the API call or the save throws, so a failed operation does not leave it held.
            await _activationOperationLock.AcquireLock(CancellationToken.None);

            try
            {
                await action();
            }
            finally
            {
                await _activationOperationLock.ReleaseLock(CancellationToken.None);
            }
        }

        private static IEnumerable<FeatureStateData> GetFeaturesFromPersistence(IPersistence persistence)
        {
            // The null-conditional check covers both a null persistence and a null state. A state
            // whose Features is null gives an empty set instead.
            if (persistence?.State == null)
            {
                throw new System.InvalidOperationException("Persistence's state should always be initialized for the ready feature set");
            }

            return persistence.State.Features ?? ArrayHelper.Empty<FeatureStateData>();
        }
    }
}
