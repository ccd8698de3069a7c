/*
 * Extends the shared activation options with a product identifier and the storage that holds this
 * activation's data. Both are required. The remaining arguments pass unchanged to the base
 * constructor, which checks the tenant, the seat provider and the online/offline rule.
 */
using System;
using Solvera.Licensing.Client.Persistence.Storage;

namespace Solvera.Licensing.Client.Options
{
    public sealed class ActivationOptions : ActivationOptionsBase
    {
        public string ProductId { get; }
        public IActivationStorage Storage { get; }

        public ActivationOptions(
            string tenantId,
            string productId,
            Func<string> seatIdProvider,
            IActivationStorage storage,
            OnlineActivationOptions onlineActivationOptions,
            OfflineActivationOptions offlineActivationOptions = null,
            Concurrency.IActivationOperationLock activationOperationLock = null)
            : base(
                tenantId,
                seatIdProvider,
                onlineActivationOptions,
                offlineActivationOptions,
                activationOperationLock)
        {
            // Storage is checked before productId, so when both are null the exception names
            // storage.
            Storage = storage ?? throw new ArgumentNullException(nameof(storage));
            ProductId = productId ?? throw new ArgumentNullException(nameof(productId));
        }
    }
}
