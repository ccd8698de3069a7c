/*
 * Declares the managed licensing contract. Read-only properties expose the current activation,
 * entitlement, lease, product and feature state. Methods initialise, activate, deactivate, refresh
 * and adjust feature amounts, both online and through offline tokens. Each operation has a
 * Task-returning async form and a synchronous twin with the same parameters. Dates are
 * DateTimeOffset and collections are IEnumerable; IOrionLicensingCOM exposes the same state in
 * COM-friendly shapes.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace OrionLib.Interfaces
{

    /// <summary>
    /// Kept out of COM; IOrionLicensingCOM offers the same state to COM clients, with long dates
    /// and array getters instead.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(false)]
    public interface IOrionLicensing
    {

        ActivationState State { get; }
        ActivationMode Mode { get; }
        ActivationMethod Method { get; }
        string ActivationId { get; }
        string LocalStorageId { get; }
        string EntitlementId { get; }
        EntitlementState EntitlementStatus { get; }
        string ProductId { get; }
        string ProductName { get; }
        string SeatId { get; }
        string SeatName { get; }
        DateTimeOffset ActivationDate { get; }
        DateTimeOffset LastLease { get; }
        DateTimeOffset LeaseExpiry { get; }
        DateTimeOffset EntitlementExpiryDate { get; }
        DateTimeOffset EntitlementGracePeriodExpiryDate { get; }
        IEnumerable<ActivationAttribute> Attributes { get; }
        IEnumerable<ActivationFeature> Features { get; }
        IEnumerable<string> Products { get; }

        /// <summary>
        /// LicenseFilePath defaults to a fixed folder under C:\ProgramData when the caller gives
        /// none.
        /// </summary>
        Task InitializeAsync(string ProductKey, string LicenseFilePath = @"C:\ProgramData\Selvera");
        Task InitializeWithProductIdAsync(string ProductId, string LicenseFilePath = @"C:\ProgramData\Selvera");
        Task ActivateAsync(string ActivationCode);
        Task<bool> DeactivateAsync();

        /// <summary>
        /// The offline methods exchange state as string tokens instead of calling out;
        /// StateMetadata is optional and defaults to null.
        /// </summary>
        Task<string> GenerateOfflineActivationRequestTokenAsync(string ActivationCode, string StateMetadata = null);
        Task<string> ActivateOfflineAsync(string OfflineActivationResponseToken);
        Task<string> DeactivateOfflineAsync();

        /// <summary>
        /// These pulls take no arguments and return nothing, so their effect shows only through the
        /// properties above.
        /// </summary>
        Task PullRemoteStateAsync();
        Task PullPersistedStateAsync();
        Task<bool> RefreshAsync();
        Task RefreshOfflineAsync(string OfflineRefreshToken);

        /// <summary>
        /// Amounts are ints here, while ActivationFeature reports its counts as long.
        /// </summary>
        Task AddToFeatureAsync(string FeatureName, int Amount);
        Task RemoveFromFeatureAsync(string FeatureName, int Amount);

        Task<ActivationEntitlementModel> GetActivationEntitlementAsync();

        // Synchronous
        void Initialize(string ProductKey, string LicenseFilePath = @"C:\ProgramData\Selvera");
        /// <summary>
        /// The synchronous members mirror the async ones above, with the same parameters and
        /// defaults; GetProductIdFromName is the only one without an async twin.
        /// </summary>
        void InitializeWithProductId(string ProductId, string LicenseFilePath = @"C:\ProgramData\Selvera");
        
        void Activate(string ActivationCode);
        bool Deactivate();

        string GenerateOfflineActivationRequestToken(string ActivationCode, string StateMetadata = null);
        string ActivateOffline(string OfflineActivationResponseToken);
        string DeactivateOffline();

        void PullRemoteState();
        void PullPersistedState();
        bool Refresh();
        void RefreshOffline(string OfflineRefreshToken);

        void AddToFeature(string FeatureName, int Amount);
        void RemoveFromFeature(string FeatureName, int Amount);

        ActivationEntitlementModel GetActivationEntitlement();

        string GetProductIdFromName(string ProductName);

    }
}
