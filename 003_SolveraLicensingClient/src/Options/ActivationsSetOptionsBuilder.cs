/*
 * Gathers settings for an activations set and builds ActivationsSetOptions from them. It adds only
 * the set storage to the common builder settings. An operation lock given to the common builder is
 * not passed on. Build throws ArgumentNullException from the ActivationsSetOptions constructor
 * when no storage was set.
 */
using Solvera.Licensing.Client.Persistence.Storage;

namespace Solvera.Licensing.Client.Options
{
    public sealed class ActivationsSetOptionsBuilder : ActivationOptionsBuilderBase<ActivationsSetOptions, ActivationsSetOptionsBuilder>
    {
        private IActivationsSetStorage _activationsSetStorage;

        public ActivationsSetOptionsBuilder UseStorage(IActivationsSetStorage storage)
        {
            _activationsSetStorage = storage;
            return this;
        }

        /// <summary>
        /// Builds options instance consumed by the client
        /// </summary>
        /// <returns>Activation options instance to inject into if the client</returns>
        internal override ActivationsSetOptions Build()
        {
            // The logger factory, callback and services are assigned after the constructor runs,
            // so the constructor's storage check happens first.
            return new ActivationsSetOptions(TenantId,
                                             SeatIdProvider,
                                             _activationsSetStorage,
                                             OnlineActivationOptions,
                                             OfflineActivationOptions)
            {
                LoggerFactory = LoggerFactory,
                TransitionToNewStateCallback = TransitionToNewStateCallback,
                Services = Services
            };
        }

        protected override ActivationsSetOptionsBuilder BuilderInstance => this;
    }
}
