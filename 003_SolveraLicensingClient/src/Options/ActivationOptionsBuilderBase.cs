using System;
using Microsoft.Extensions.Logging;
using Solvera.Licensing.Client.Concurrency;
using Solvera.Licensing.Client.Services;

namespace Solvera.Licensing.Client.Options
{
    /// <summary>
    /// Shared fluent setters. Each returns BuilderInstance so chained calls keep the concrete
    /// builder type, and a later call overwrites an earlier value.
    /// </summary>
    public abstract class ActivationOptionsBuilderBase<TOptions, TOptionsBuilder>
        where TOptions : ActivationOptionsBase
        where TOptionsBuilder : class
    {
        protected string TenantId;
        protected Func<string> SeatIdProvider;
        protected OnlineActivationOptions OnlineActivationOptions;
        protected OfflineActivationOptions OfflineActivationOptions;
        protected ILoggerFactory LoggerFactory;
        protected IActivationOperationLock ActivationOperationLock;
        /// <summary>
        /// Created once per builder and handed to every options instance it builds.
        /// ConfigureTestServices changes therefore reach all of them.
        /// </summary>
        protected readonly IClientServices Services = new ClientServices();

        protected Func<ActivationState, IActivation, System.Threading.Tasks.Task> TransitionToNewStateCallback;

        internal abstract TOptions Build();

        /// <summary>
        /// Specifies which tenant that this client's activation are bound to
        /// </summary>
        /// <param name="tenantId">The tenant id</param>
        /// <returns>The builder instance</returns>
        public TOptionsBuilder WithTenant(string tenantId)
        {
            TenantId = tenantId;
            return BuilderInstance;
        }

        /// <summary>
        /// Provides a way to specify how to provide uniquely identifiable seat id or to compute seat id if needed.
        /// For example you could use Cpu ID or Mac address
        /// If you do not use activation sets, it is up to individual activation to provide seat id. Otherwise this value is provided for each activation that is created in the activations set.
        /// </summary>
        /// <param name="seatIdProvider">Lambda that computes seat id</param>        
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder WithSeatId(Func<string> seatIdProvider)
        {
            SeatIdProvider = seatIdProvider;
            return BuilderInstance;
        }

        /// <summary>
        /// Indicates that the seat Id is randomly generated and can change with each client run. 
        /// Specify a proper seat Id provider if you need seat Id to be stable. For example you can use CpuId or Mac address.
        /// </summary>
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder WithRandomSeatId()
        {
            // The provider is a lambda, so a new GUID is produced on every call rather than once
            // per builder.
            SeatIdProvider = () => Guid.NewGuid().ToString();
            return BuilderInstance;
        }

        /// <summary>
        /// Enables support for online activation
        /// </summary>
        /// <param name="onlineOptions">The options controlling of the online activation</param>
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder WithOnlineActivationSupport(Action<OnlineActivationOptionsBuilder> onlineOptions)
        {
            // The nested builder is configured and built at once. OnlineActivationOptions throws
            // ArgumentNullException right here if the URL or the HTTP client factory was not set.
            var optionsBuilder = new OnlineActivationOptionsBuilder();

            onlineOptions(optionsBuilder);

            OnlineActivationOptions = optionsBuilder.Build();
            return BuilderInstance;
        }
        /// <summary>
        /// Enables support for offline activation
        /// </summary>
        /// <param name="offlineOptions">The options controlling of the offline activation</param>
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder WithOfflineActivationSupport(Action<OfflineActivationOptionsBuilder> offlineOptions)
        {
            // Built at once, so a missing tenant RSA key throws ArgumentNullException during this
            // call.
            var optionsBuilder = new OfflineActivationOptionsBuilder();

            offlineOptions(optionsBuilder);

            OfflineActivationOptions = optionsBuilder.Build();
            return BuilderInstance;
        }

        /// <summary>
        /// Specifies the logger factory to be used by the client. If not passed a null logger is used instead.
        /// </summary>        
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder UseLoggerFactory(ILoggerFactory loggerFactory)
        {
            LoggerFactory = loggerFactory;
            return BuilderInstance;
        }

        /// <summary>
        /// Since SDK 2.2.2. Specifies the activation operation lock used by the operations where it is important to avoid
        /// accessing shared storage at the same time. Allows to secure shared access between SDK instances if they are used by several processes/threads/etc. You can implement
        /// your own version if the default one does not work for your scenario.
        /// </summary>
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder UseActivationOperationLock(IActivationOperationLock activationOperationLock)
        {
            ActivationOperationLock = activationOperationLock;
            return BuilderInstance;
        }

        /// <summary>
        /// Provides a state transition callback used by the client. This allows to track all changes to state that happen forced by the client and initiated by the Solvera Licensing Api.
        /// </summary>
        /// <returns>The builder instance</returns>        
        public TOptionsBuilder UseStateTransitionCallback(Func<ActivationState, IActivation, System.Threading.Tasks.Task> callback)
        {
            TransitionToNewStateCallback = callback;
            return BuilderInstance;
        }

        /// <summary>
        /// Testing purposes
        /// </summary>
        public TOptionsBuilder ConfigureTestServices(Action<IClientServices> servicesConfiguration)
        {
            servicesConfiguration(Services);
            return BuilderInstance;
        }

        /// <summary>
        /// Each concrete builder returns this, which lets the base setters return the derived type
        /// without casts.
        /// </summary>
        protected abstract TOptionsBuilder BuilderInstance { get; }
    }
}
