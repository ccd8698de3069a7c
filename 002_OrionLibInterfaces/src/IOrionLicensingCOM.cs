/*
 * Defines the COM-facing licensing contract as a dual interface, so COM clients can call it
 * through the vtable or late-bound through IDispatch. It mirrors the synchronous members of
 * IOrionLicensing. Dates are exposed as long values. Products, attributes and features come
 * through out-parameter getters that return an array and its length, and the interface has no
 * async members.
 */
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [GuidAttribute("E394732D-E4C3-4D82-BC5F-1B41CD897D66")]
    public interface IOrionLicensingCOM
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
        /// <summary>
        /// OrionLicensingCOM fills these from DateTimeOffset.UtcTicks, so each is a count of
        /// 100-nanosecond ticks in UTC.
        /// </summary>
        long ActivationDate { get; }
        long LastLease { get; }
        long LeaseExpiry { get; }
        long EntitlementExpiryDate { get; }
        long EntitlementGracePeriodExpiryDate { get; }

        // Synchronous
        void Initialize(string ProductKey, string LicenseFilePath = @"C:\ProgramData\Selvera");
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

        /// <summary>
        /// Each getter hands back a C-style array together with its element count in Size, so
        /// callers know how far to read.
        /// </summary>
        void GetProducts([MarshalAs(UnmanagedType.LPArray)] out string[] Products, out int Size);
        void GetAttributes([MarshalAs(UnmanagedType.LPArray)] out ActivationAttribute[] Attributes, out int Size);
        void GetFeatures([MarshalAs(UnmanagedType.LPArray)] out ActivationFeature[] Features, out int Size);

        void AddToFeature(string FeatureName, int Amount);
        void RemoveFromFeature(string FeatureName, int Amount);

        /// <summary>
        /// ActivationEntitlementModel and its nested PlanModel and Interval structs are all marked
        /// ComVisible, so this result crosses COM by value.
        /// </summary>
        ActivationEntitlementModel GetActivationEntitlement();
        string GetProductIdFromName(string ProductName);
    }
}
