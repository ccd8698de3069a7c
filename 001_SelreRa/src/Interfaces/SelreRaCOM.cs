using System.Linq;
using System.Runtime.InteropServices;
using SelreRa.Models;

namespace SelreRa.Interfaces
{
    /// <summary>
    /// COM entry point: all members delegate to one SelreRaAPI instance, so each COM object keeps
    /// its own license state.
    /// </summary>
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [Guid("8E97A1FB-085C-4202-B5B3-38066F4C514C")]
    [ProgId("SelreRa.SelreRaCOM")]
    public class SelreRaCOM : ISelreRaCOM
    {
        private readonly SelreRaAPI _DCLicManagerInstance;

        /// <summary>
        /// COM requires a public parameterless constructor to create this class through its ProgId.
        /// </summary>
        public SelreRaCOM()
        {
            _DCLicManagerInstance = new SelreRaAPI();
        }

        /// <summary>
        /// The InitializeLicenseManager method is required to be run before any other methods in the SelreRa class. It initializes all required variables.
        /// </summary>
        public void InitializeLicenseManager(string ProductName)
        {
            // Must run before the getters and pool methods, which read state this call sets.
            _DCLicManagerInstance.InitializeLicenseManager(ProductName);
        }

        /// <summary>
        /// Stores the product's 8-character security code
        /// </summary>
        public string ProductID => _DCLicManagerInstance.ProductID;

        /// <summary>
        /// Stores the product's name, case-insensitively
        /// </summary>
        public string ProductName => _DCLicManagerInstance.ProductName;

        /// <summary>
        /// This getter outputs the equivalent name for the product in UnifiedConfig - Example: Ticket currently exists in licensing as Selvera Process, and Config as "Selvera Ticket"
        /// </summary>
        public string ProductNameConfig => _DCLicManagerInstance.ProductNameConfig;

        /// <summary>
        /// This is a getter that outputs the products security status via the states of the DCSS enum
        /// </summary>
        public string Status => _DCLicManagerInstance.Status;

        /// <summary>
        /// returns expiry date in string format (May)
        /// </summary>
        public string ExpiryStr => _DCLicManagerInstance.ExpiryStr;

        /// <summary>
        /// Contains the numeric run date expected <example>20180624</example>
        /// </summary>
        public long ExpiryLong => _DCLicManagerInstance.ExpiryLong;

        /// <summary>
        /// Returns MaintenanceEndDate which is StartDate + Days
        /// </summary>
        public string MaintenanceEndDate => _DCLicManagerInstance.MaintenanceEndDate;

        /// <summary>
        /// Stores the classification such as Express, Enterprise, LE, Server 
        /// </summary>
        public string Offering => _DCLicManagerInstance.Offering;

        /// <summary>
        /// Starts LaunchLicenseManager.exe which is the thick client required for license functionality
        /// </summary>
        public void LaunchLicenseManager()
        {
            _DCLicManagerInstance.LaunchLicenseManager();
        }

        /// <summary>
        /// Launches LaunchLicenseInfo.exe
        /// </summary>
        public void LaunchLicenseInfo(string ProductName)
        {
            _DCLicManagerInstance.LaunchLicenseInfo(ProductName);
        }

        /// <summary>
        /// This method runs through a wide number of checks on the validity on the current license
        /// </summary>
        public bool IsLicenseValid()
        {
            return _DCLicManagerInstance.IsLicenseValid();
        }

        /// <summary>
        /// An overloaded version of IsLicenseValid that launches LaunchLicenseInfo instead of LaunchLicenseManager if Countdown_Flag is set to true.
        /// </summary>
        public bool IsLicenseValid_2(bool Countdown_Flag)
        {
            return _DCLicManagerInstance.IsLicenseValid_2(Countdown_Flag);
        }

        /// <summary>
        /// Adds 1 to entered element pool when executed.
        /// </summary>
        public bool IncrementElementPool(string EPName, int Amount, string Username)
        {
            // Amount, not a fixed 1, is passed through, so the pool change depends on the caller's
            // value; Username is passed along with the request.
            return _DCLicManagerInstance.IncrementElementPool(EPName, Amount, Username);
        }

        /// <summary>
        /// Removes 1 from entered element pool when executed.
        /// </summary>
        public void DecrementElementPool(string EPName, int Amount, string Username)
        {
            _DCLicManagerInstance.DecrementElementPool(EPName, Amount, Username);
        }

        /// <summary>
        /// Performs a complete reset of all element pools via various automated checks.
        /// </summary>
        public void ResetAllElementPools()
        {
            _DCLicManagerInstance.ResetAllElementPools();
        }
      
        /// <summary>
        /// Uses out parameters with an explicit length because COM clients such as scripting
        /// languages may not read .NET array lengths; Size always equals Features.Length.
        /// </summary>
        public void GetFeatures(out string[] Features, out int Size)
        {
            Features = _DCLicManagerInstance.Features.ToArray();
            Size = Features.Length;
        }
    }
}
