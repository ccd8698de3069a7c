/*
 * Gathers the settings for a single activation and turns them into ActivationOptions. It adds a
 * product id and a storage to the common builder settings. Each setter returns the builder itself
 * so calls can be chained. Build copies the fields as they stand when it is called; nothing is
 * checked here, so unset fields arrive as null.
 */
namespace Solvera.Licensing.Client.Options
{
    public sealed class ActivationOptionsBuilder : ActivationOptionsBuilderBase<ActivationOptions, ActivationOptionsBuilder>
    {
        private string _productId;
        private Persistence.Storage.IActivationStorage _activationStorage;

        public ActivationOptionsBuilder WithProduct(string productId)
        {
            _productId = productId;
            return this;
        }

        public ActivationOptionsBuilder UseStorage(Persistence.Storage.IActivationStorage storage)
        {
            _activationStorage = storage;
            return this;
        }

        /// <summary>
        /// Builds options instance consumed by the client
        /// </summary>
        /// <returns>Activation options instance to inject into if the client</returns>
        internal override ActivationOptions Build()
        {
            // The operation lock from the base builder is passed on only in these
            // single-activation options. The activations-set options pass null in its place.
            return new ActivationOptions(TenantId,
                                         _productId,
                                         SeatIdProvider,
                                         _activationStorage,
                                         OnlineActivationOptions,
                                         OfflineActivationOptions,
                                         ActivationOperationLock)
            {
                LoggerFactory = LoggerFactory,
                TransitionToNewStateCallback = TransitionToNewStateCallback,
                Services = Services
            };
        }

        protected override ActivationOptionsBuilder BuilderInstance => this;
    }
}
