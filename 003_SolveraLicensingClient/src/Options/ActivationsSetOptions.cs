using System;
using Solvera.Licensing.Client.Persistence.Storage;

namespace Solvera.Licensing.Client.Options
{
    public sealed class ActivationsSetOptions : ActivationOptionsBase
    {
        /// <summary>
        /// Storage provider used to store activations set's state. Details about passing product's cached data depends on the concrete implementation of the Storage interface.
        /// </summary>
        public IActivationsSetStorage ActivationsSetStorage { get; }

        public ActivationsSetOptions(string tenantId,
                                     Func<string> seatIdProvider,
                                     IActivationsSetStorage activationsSetStorage,
                                     OnlineActivationOptions onlineActivationOptions,
                                     OfflineActivationOptions offlineActivationOptions = null)
            : base(tenantId, seatIdProvider, onlineActivationOptions, offlineActivationOptions, null)
        {
            // The set storage is required. The online and offline options go to the base
            // constructor without being checked here.
            ActivationsSetStorage = activationsSetStorage ?? throw new ArgumentNullException(nameof(activationsSetStorage));
        }

        internal ActivationOptions GetOptionsForActivation(string activationProductId,
                                                           IActivationStorage activationStorage)
        {
            // Each per-product options object shares the set's tenant, seat id provider, online
            // and offline options, logger factory, callback and services, but gets its own
            // storage. Its operation lock argument is null.
            return new ActivationOptions(TenantId,
                                         activationProductId,
                                         SeatIdProvider,
                                         activationStorage,
                                         OnlineActivationOptions,
                                         OfflineActivationOptions,
                                         null)
            {
                LoggerFactory = LoggerFactory,
                TransitionToNewStateCallback = TransitionToNewStateCallback,
                Services = Services
            };
        }
    }
}
