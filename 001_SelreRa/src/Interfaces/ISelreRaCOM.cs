/*
 * Declares the COM contract for a licensing component: read-only license details, initialization
 * with a product configuration name, validity checks, license dialogs, per-user element pool
 * counting and feature listing.
 */
using System.Runtime.InteropServices;

namespace SelreRa.Interfaces
{
    [ComVisible(true)]
    [Guid("5D7F2887-EF12-4386-83E3-CCA988FDB4CE")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ISelreRaCOM
    {
        string ProductID { get; }
        string ProductName { get;  }
        string ProductNameConfig { get; }
        string Status { get; }
        string ExpiryStr { get; }
        long ExpiryLong { get; }
        string MaintenanceEndDate { get; }
        string Offering { get; }

        void InitializeLicenseManager(string ProductNameConfig);
        bool IsLicenseValid();
        bool IsLicenseValid_2(bool Countdown_Flag);
        void LaunchLicenseManager();
        void LaunchLicenseInfo(string ProductName);

        bool IncrementElementPool(string EPName, int Amount, string Username);
        void DecrementElementPool(string EPName, int Amount, string Username);
        void ResetAllElementPools();
        void GetFeatures([MarshalAs(UnmanagedType.LPArray)] out string[] Features, out int Size);
    }
}
