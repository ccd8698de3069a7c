/*
 * Holds the settings shared by activation option types: the tenant, the source of the seat id, the
 * online and offline option sets, a lock for activation operations, and optional logging, callback
 * and service hooks. The constructor rejects a null tenant or seat provider. It also requires at
 * least one of the two option sets, so either may be null but not both.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace Solvera.Licensing.Client.Options
{
    public abstract class ActivationOptionsBase
    {
        public string TenantId { get; }
        public Func<string> SeatIdProvider { get; }
        public ILoggerFactory LoggerFactory { get; set; }
        public Func<ActivationState, IActivation, Task> TransitionToNewStateCallback { get; set; }
        /// <summary>
        /// Each options object starts with its own new ClientServices instance, which the settable
        /// property lets callers replace after construction.
        /// </summary>
        public Services.IClientServices Services { get; set; } = new Services.ClientServices();

        public Concurrency.IActivationOperationLock ActivationOperationLock { get; }

        public OnlineActivationOptions OnlineActivationOptions { get; }
        public OfflineActivationOptions OfflineActivationOptions { get; }

        protected ActivationOptionsBase(
            string tenantId,
            Func<string> seatIdProvider,
            OnlineActivationOptions onlineActivationOptions,
            OfflineActivationOptions offlineActivationOptions = null,
            Concurrency.IActivationOperationLock activationOperationLock = null)
        {
            TenantId = tenantId ?? throw new ArgumentNullException(nameof(tenantId));
            SeatIdProvider = seatIdProvider ?? throw new ArgumentNullException(nameof(seatIdProvider));

            // Example: null online options with offline options given passes, while both null
            // throws an ArgumentNullException that names onlineActivationOptions.
            if (onlineActivationOptions == null && offlineActivationOptions == null)
            {
                throw new ArgumentNullException(
                    nameof(onlineActivationOptions),
                    $"{nameof(offlineActivationOptions)} must be provided if {nameof(onlineActivationOptions)} are null");
            }

            OnlineActivationOptions = onlineActivationOptions;
            OfflineActivationOptions = offlineActivationOptions;
            // Falls back to DefaultActivationOperationLock when no lock is passed, so this
            // property is not null after construction.
            ActivationOperationLock = activationOperationLock ?? new Concurrency.DefaultActivationOperationLock();
        }
    }
}
