/*
 * Groups an entitlement's customer, order, product, plan, period and maintenance data into one
 * COM-visible struct. Both licensing interfaces return it from GetActivationEntitlement.
 */
using System.Runtime.InteropServices;

namespace OrionLib.Interfaces
{
    [ComVisible(true)]
    [GuidAttribute("3D25D3D0-D987-45F7-87F8-29FDC65D2EA3")]
    public struct ActivationEntitlementModel
    {
        public string CustomerName;
        public string CustomerAccountRefId;
        public string OrderRefId;
        public string OfferingName;
        public string Sku;
        public string ProductName;
        public PlanModel Plan;
        public Interval GracePeriod;
        public Interval LingerPeriod;
        public Interval LeasePeriod;
        public Interval OfflineLeasePeriod;
        public bool HasMaintenance;
        /// <summary>
        /// Dates here are long values rather than DateTimeOffset, like the date properties of
        /// IOrionLicensingCOM.
        /// </summary>
        public long MaintenanceExpiryDate;
        public long SnapshotDate;
    }
}
