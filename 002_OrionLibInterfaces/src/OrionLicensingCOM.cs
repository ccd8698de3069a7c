/*
 * Exposes the licensing logic to COM clients by wrapping one OrionLicensing instance and
 * forwarding each IOrionLicensingCOM member to it. Most members pass arguments and results
 * straight through. The date properties convert DateTimeOffset values to UtcTicks. The collection
 * getters copy the current sequence into an array and report its length. IOrionEvents is declared
 * as the COM source interface for events.
 */
using Microsoft.Extensions.Logging;
using OrionLib.Interfaces;
using System.Linq;
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    /// <summary>
    /// With ClassInterfaceType.None no class interface is generated, so IOrionLicensingCOM is the
    /// interface COM clients bind to; the ProgId is the name late-bound clients use to create the
    /// class.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces(typeof(IOrionEvents))]
    [ComVisible(true)]
    [ProgId("OrionLib.OrionLicensingCOM")]
    public class OrionLicensingCOM : IOrionLicensingCOM
    {
        /// <summary>
        /// This is the single wrapped instance, and every member reads from it or calls into it, so
        /// all licensing state lives there.
        /// </summary>
        private readonly OrionLicensing _orionInstance;

        /// <summary>
        /// COM creates the class through this public parameterless constructor, so the wrapped
        /// instance is built here without arguments.
        /// </summary>
        public OrionLicensingCOM()
        {
            _orionInstance = new OrionLicensing();
        }
        public ActivationState State => _orionInstance.State;
        public ActivationMode Mode => _orionInstance.Mode;

        public ActivationMethod Method => _orionInstance.Method;

        public string ProductId => _orionInstance.ProductId;

        public string ProductName => _orionInstance.ProductName;

        public string ActivationId => _orionInstance.ActivationId;

        public string LocalStorageId => _orionInstance.LocalStorageId;

        public string EntitlementId => _orionInstance.EntitlementId;

        public EntitlementState EntitlementStatus => _orionInstance.EntitlementStatus;

        public string SeatId => _orionInstance.SeatId;

        public string SeatName => _orionInstance.SeatName;

        /// <summary>
        /// UtcTicks normalises any offset to UTC before counting; for example, 10:00 at +02:00 and
        /// 08:00 at +00:00 give the same tick value.
        /// </summary>
        public long ActivationDate => _orionInstance.ActivationDate.UtcTicks;

        public long LastLease => _orionInstance.LastLease.UtcTicks;

        public long LeaseExpiry => _orionInstance.LeaseExpiry.UtcTicks;

        public long EntitlementExpiryDate => _orionInstance.EntitlementExpiryDate.UtcTicks;

        public long EntitlementGracePeriodExpiryDate => _orionInstance.EntitlementGracePeriodExpiryDate.UtcTicks;

        /// <summary>
        /// This parameter is named ProductName while the interface calls it ProductKey; COM binds
        /// by position, so callers pass the same value either way.
        /// </summary>
        public void Initialize(string ProductName, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            _orionInstance.Initialize(ProductName, LicenseFilePath);
        }

        public void InitializeWithProductId(string ProductId, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            _orionInstance.InitializeWithProductId(ProductId, LicenseFilePath);
        }

        public void Activate(string ActivationCode)
        {
            _orionInstance.Activate(ActivationCode);
        }

        public bool Deactivate()
        {
            return _orionInstance.Deactivate();
        }

        public string GenerateOfflineActivationRequestToken(string ActivationCode, string StateMetadata = null)
        {
            return _orionInstance.GenerateOfflineActivationRequestToken(ActivationCode, StateMetadata);
        }

        public string ActivateOffline(string OfflineActivationResponseToken)
        {
            return _orionInstance.ActivateOffline(OfflineActivationResponseToken);
        }

        public string DeactivateOffline()
        {
            return _orionInstance.DeactivateOffline();
        }

        public void PullRemoteState()
        {
            _orionInstance.PullRemoteState();
        }
        
        public void PullPersistedState()
        {
            _orionInstance.PullPersistedState();
        }

        public bool Refresh()
        {
            return _orionInstance.Refresh();
        }

        public void RefreshOffline(string OfflineRefreshToken)
        {
            _orionInstance.RefreshOffline(OfflineRefreshToken);
        }

        /// <summary>
        /// ToArray copies the current Products sequence into a new array, so later state changes do
        /// not alter what the caller holds; Size is 0 when the sequence is empty.
        /// </summary>
        public void GetProducts(out string[] Products, out int Size)
        {
            Products = _orionInstance.Products.ToArray();
            Size = Products.Length;
        }

        /// <summary>
        /// The attributes are structs, so the array holds copies and the COM caller gets its own
        /// values rather than live references.
        /// </summary>
        public void GetAttributes(out ActivationAttribute[] Attributes, out int Size)
        {
            Attributes = _orionInstance.Attributes.ToArray();
            Size = Attributes.Length;
        }

        /// <summary>
        /// This follows the same copy-and-count pattern as GetProducts; for example, three features
        /// give an array of length 3 and a Size of 3.
        /// </summary>
        public void GetFeatures(out ActivationFeature[] Features, out int Size)
        {
            Features = _orionInstance.Features.ToArray();
            Size = Features.Length;
        }
        /// <summary>
        /// The key and amount are forwarded unchanged, and the wrapper itself checks neither.
        /// </summary>
        public void AddToFeature(string FeatureKey, int Amount)
        {
            _orionInstance.AddToFeature(FeatureKey, Amount);
        }

        public void RemoveFromFeature(string FeatureKey, int Amount)
        {
            _orionInstance.RemoveFromFeature(FeatureKey, Amount);
        }

        /// <summary>
        /// Returns the entitlement struct by value, exactly as the wrapped call produced it.
        /// </summary>
        public ActivationEntitlementModel GetActivationEntitlement()
        {
            return _orionInstance.GetActivationEntitlement();
        }

        public string GetProductIdFromName(string ProductName)
        {
            return _orionInstance.GetProductIdFromName(ProductName);
        }

    }
}
