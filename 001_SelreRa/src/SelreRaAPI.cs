using System;
using System.Collections.Generic;
using System.IO;
using SelreRa.Dialogs;
using SelreRa.Models;
using SelreRa.Utilities;
using OrionLib.Interfaces;
using System.Threading;
using System.Windows.Forms;
using DCCommonLocations;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;

namespace SelreRa
{
    /// <summary>
    /// Wraps one OrionLicensing instance for a single configured product. InitializeLicenseManager
    /// must run first, since most members re-initialise from ProductNameConfig.
    /// </summary>
    public class SelreRaAPI
    {
        public OrionLicensing globalOrion = new OrionLicensing();
        public List<CyveVel> ProdListMain;
        /// <summary>
        /// Every read re-initialises the licence and builds a fresh list, so reading it costs a
        /// full initialisation each time.
        /// </summary>
        public IEnumerable<string> Features { get { return GetFeatures(); } }
        public const string ONLINE = "ONLINE";
        public const string ONLINEDOWN = "ONLINEDOWN";
        public const string OFFLINE = "OFFLINE";
        private string Terminal_Name = "";
        private string ConfigPath = @"C:\ProgramData\Selvera\SelreRa";
        /// <summary>
        /// Gates both countdown dialogs. Only IsLicenseValid_2 changes it, and the value stays for
        /// later calls on this instance.
        /// </summary>
        private bool CountdownFlag = true;
        /// <summary>  Fields </summary>
        public string ProductID = "";
        public string ProductName = "";
        public string ProductNameConfig = "";
        public string Status = "";
        public string ExpiryStr = "";
        public string Offering = "";
        public string MaintenanceEndDate = "";
        public long ExpiryLong = 0;

        /// <summary>
        /// A name starting with the lower-case "prod_" is treated as a product id; anything else is
        /// treated as a product name.
        /// </summary>
        public void InitializeLicenseManager(string productNameConfig)
        {
            try
            {
                ProductNameConfig = productNameConfig;
                if (productNameConfig.StartsWith("prod_"))
                {
                    globalOrion.InitializeWithProductId(ProductNameConfig, ConfigPath);
                }
                else
                {
                    globalOrion.Initialize(productNameConfig, ConfigPath);
                }
                // These public fields are snapshots and are only current as of the last call here.
                ProductID = globalOrion.ProductId;
                ProductName = globalOrion.ProductName;
                Status = globalOrion.State.ToString();
                ExpiryStr = globalOrion.EntitlementExpiryDate.ToString("yyyy-MM-dd");
                // Ticks of the same date as ExpiryStr, so callers can compare expiries
                // numerically.
                ExpiryLong = globalOrion.EntitlementExpiryDate.Ticks;
                MaintenanceEndDate = getMaintenanceDate();
                Offering = getOffering();
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Error Initializing");
                // The caller still gets the exception after the user has seen the dialog.
                throw e;
            }
        }

        public void LaunchLicenseManager()
        {
            LoadProductsHardcode();
            ProductListView P = new ProductListView(ProdListMain);
            P.ShowDialog();
            // Re-initialise after the dialog closes so the fields reflect anything changed in it.
            InitializeLicenseManager(ProductNameConfig);
        }

        /// <summary>
        /// Lists only products that are both licensed and installed. The first matching branch
        /// wins, so the order of the tests matters.
        /// </summary>
        private void LoadProducts()
        {
            try
            {
                OrionLicensing OrionLicenseDR = new OrionLicensing();
                IEnumerable<string> productList = OrionLicenseDR.Products;

                ProdListMain = new List<CyveVel>();
                foreach (var item in productList)
                {
                    CyveVel temp = null;
                    if (item.Contains("Guardian") && InstalledProducts.IsGuardianInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Match_Pigment") && InstalledProducts.IsMatchPigmentInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Match_Textile") && InstalledProducts.IsMatchTextileInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Paint") && InstalledProducts.IsPaintInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Process") && InstalledProducts.IsProcessInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Ticket") && InstalledProducts.IsTicketInstalled()) { temp = new CyveVel(item); }
                    else if (item == @"Prod_Tools" && InstalledProducts.IsToolsInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Tools_SV") && InstalledProducts.IsToolsSVInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Weigh") && InstalledProducts.IsWeighInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Sort") && InstalledProducts.IsSortInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Monitor") && InstalledProducts.IsMonitorInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Configurator") && InstalledProducts.IsFleetConfiguratorInstalled()) { temp = new CyveVel(item); }
                    else if (item.Contains(@"Fleet_Viewer") && InstalledProducts.IsFleetViewerInstalled()) { temp = new CyveVel(item); }
                    if (temp != null)
                    {
                        ProdListMain.Add(temp);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Error");
            }
        }

        /// <summary>
        /// Lists every licensed product, whether or not it is installed.
        /// </summary>
        private void LoadProductsHardcode()
        {
            //iterate all product
            try
            {
                OrionLicensing OrionLicenseDR = new OrionLicensing();
                IEnumerable<string> productList = OrionLicenseDR.Products;

                ProdListMain = new List<CyveVel>();
                foreach (var item in productList)
                {
                    CyveVel temp = new CyveVel(item);
                    ProdListMain.Add(temp);
                }
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Error");
            }
        }
        /// <summary>
        /// Equal server and terminal names mean a console session. Any difference counts as a
        /// terminal-server session.
        /// </summary>
        private static bool IsRunningOnTerminalServer()
        {
            CommonLocations commonLocs = new CommonLocations();
            // Use the COM object.
            var serverName = commonLocs.server_name();
            var terminalName = commonLocs.terminal_name();
            // This releases the COM object.
            GC.Collect();

            return (serverName != terminalName);
        }

        /// <summary>
        /// Returns true for an active entitlement, or for a lease that refreshed. Returns false for
        /// Uninitialized, NotActivated, expired, or any error shown to the user.
        /// </summary>
        public bool IsLicenseValid()
        {
            bool validFlag = false;

            try
            {
                try
                {
                     // The remote state is only pulled on terminal servers. A failure here is
                     // logged and does not stop the check below.
                     if(IsRunningOnTerminalServer())
                    {
                        globalOrion.PullRemoteState();
                    }
                }
                catch (Exception e)
                {
                    // A source of mscorlib is treated as a failed server connection, so only then
                    // is the user warned based on the cached state.
                    if (e.Source.Contains("mscorlib"))
                    {
                        switch (globalOrion.State)
                        {
                            case ActivationState.Uninitialized:
                                break;
                            case ActivationState.NotActivated:
                                break;
                            case ActivationState.LeaseExpired:
                                //offline lease expired do for online
                                if (globalOrion.Mode == ActivationMode.Online)
                                {
                                    MessageBox.Show("License lease expired on " + globalOrion.LeaseExpiry.ToString("yyyy-MM-dd") + ". Connect to the internet to refresh the license lease.  ", "Lease Period Refresh", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                break;
                            case ActivationState.EntitlementNotActive:
                                if (globalOrion.Mode == ActivationMode.Online)
                                {
                                    MessageBox.Show("License server cannot be reached. Please check your network connection.", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    //Save to log file only, won't pop up any error.
                    FileIO.LogMessage("IsLicenseValid(): " + e.Message);
                    if (e.InnerException != null)
                    {
                        FileIO.LogMessage(e.InnerException.ToString());
                    }
                }

                // Re-initialises whether or not the pull succeeded, so the switch below sees
                // current state.
                InitializeLicenseManager(ProductNameConfig);

                switch (globalOrion.State)
                {
                    case ActivationState.LeaseExpired:
                        validFlag = HandleLeaseExpired();
                        break;
                    case ActivationState.EntitlementNotActive:
                        validFlag = HandleEntitlementExpired();
                        break;
                    case ActivationState.Uninitialized:
                        break;
                    case ActivationState.NotActivated:
                        break;
                    default:
                        validFlag = HandleActiveEntitlement();
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMsg.ShowMessage(ex, "Server Connection Error");
            }
            return validFlag;
        }

        /// <summary>
        /// Same as IsLicenseValid, but it first sets CountdownFlag, which then also applies to
        /// later calls.
        /// </summary>
        public bool IsLicenseValid_2(bool Countdown_Flag)
        {
            bool validFlag = false;
            CountdownFlag = Countdown_Flag;

            try
            {
                try
                {
                    if (IsRunningOnTerminalServer())
                    {
                        globalOrion.PullRemoteState();
                    }
                }
                catch (Exception e)
                {
                    if (e.Source.Contains("mscorlib"))
                    {
                        switch (globalOrion.State)
                        {
                            case ActivationState.Uninitialized:
                                break;
                            case ActivationState.NotActivated:
                                break;
                            case ActivationState.LeaseExpired:
                                //offline lease expired do for online
                                if (globalOrion.Mode == ActivationMode.Online)
                                {
                                    MessageBox.Show("License lease expired on " + globalOrion.LeaseExpiry.ToString("yyyy-MM-dd") + ". Connect to the internet to refresh the license lease.  ", "Lease Period Refresh", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                break;
                            case ActivationState.EntitlementNotActive:
                                if (globalOrion.Mode == ActivationMode.Online)
                                {
                                    MessageBox.Show("License server cannot be reached. Please check your network connection.", "Network Error", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                }
                                break;
                            default:
                                break;
                        }
                    }

                    //Save to log file only, won't pop up any error.
                    FileIO.LogMessage("IsLicenseValid_2(): " + e.Message);
                    if (e.InnerException != null)
                    {
                        FileIO.LogMessage(e.InnerException.ToString());
                    }
                }

                InitializeLicenseManager(ProductNameConfig);

                switch (globalOrion.State)
                {
                    case ActivationState.LeaseExpired:
                        validFlag = HandleLeaseExpired();
                        break;
                    case ActivationState.EntitlementNotActive:
                        validFlag = HandleEntitlementExpired();
                        break;
                    case ActivationState.Uninitialized:
                        break;
                    case ActivationState.NotActivated:
                        break;
                    default:
                        validFlag = HandleActiveEntitlement();
                        break;
                }
            }
            catch (Exception ex)
            {
                ErrorMsg.ShowMessage(ex, "License Error");
            }
            
            return validFlag;
        }
        private bool HandleLeaseExpired()
        {
            bool lectiveExpired = false;
            bool refreshFlag = false;

            // A date before year 2 means the entitlement has no real expiry date, so the expiry
            // countdown is skipped. "01/01/0002" reads the same in day-first and month-first
            // cultures.
            if (globalOrion.EntitlementExpiryDate < DateTimeOffset.Parse("01/01/0002"))
            {
                lectiveExpired = true;
            }

            if (globalOrion.Mode == ActivationMode.Online)
            {
                try
                {
                    // After a refresh the licence is re-read so State shows the refreshed lease.
                    globalOrion.Refresh();
                    InitializeLicenseManager(ProductNameConfig);

                    //Alert the user even if refresh worked but the lease is still expired
                    if (globalOrion.State == ActivationState.LeaseExpired)
                    {
                        MessageBox.Show("Lease Expiry: " + globalOrion.LeaseExpiry.ToString("yyyy-MM-dd") + ". Lease will not refresh since it is still valid in the server. Please make sure your local time is correct. ", "Lease Period Refresh", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    }
                    else
                    {
                        refreshFlag = true;
                    }
                }
                catch (Exception e)
                {
                    // Connection-type failures (source mscorlib) are only logged. Other failures
                    // are also shown to the user.
                    if (!e.Source.Contains("mscorlib"))
                    {
                        ErrorMsg.ShowMessage(e, "Expired Lease Error");
                    }

                    FileIO.LogMessage("HandleLeaseExpired(): " + e.Message);
                    if (e.InnerException != null)
                    {
                        FileIO.LogMessage(e.InnerException.ToString());
                    }
                }

                //display lease count down
                if (!lectiveExpired)
                {
                    CheckExpiryRemaining();
                }
            }
            else //edge case scenario of both lease and license expiry happening when offline...
            {
                MessageBox.Show("Your offline lease expired on " + globalOrion.LeaseExpiry.ToString("yyyy-MM-dd") + ". Please refresh your lease through the License Information page.", "Lease Period Expired", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

            // True only when an online refresh left the state something other than LeaseExpired.
            // Offline always returns false.
            return refreshFlag;
        }

        /// <summary>
        /// Always returns true. The dialogs below are warnings only.
        /// </summary>
        private bool HandleActiveEntitlement()
        {
            bool lectiveExpired = false;

            if (globalOrion.EntitlementExpiryDate < DateTimeOffset.Parse("01/01/0002"))
            {
                lectiveExpired = true;
            }

            // Pool sync is attempted only for valid, non-offline licences on a terminal server.
            if (globalOrion.State == ActivationState.Active && globalOrion.Mode != ActivationMode.Offline)
            {
                try
                {
                    //sync local element pools to match server count
                     if(IsRunningOnTerminalServer())
                    {
                        syncLCKToServer();
                    }
                }
                catch (Exception e)
                {
                    if (!e.Source.Contains("mscorlib"))
                    {
                        ErrorMsg.ShowMessage(e, "Online License Error");
                    }

                    FileIO.LogMessage("HandleActiveEntitlement(): " + e.Message);
                    if (e.InnerException != null)
                    {
                        FileIO.LogMessage(e.InnerException.ToString());
                    }
                }
            }

            //check to see if the lease can be extended for online licenses
            if (globalOrion.State == ActivationState.Active)
            {
                CheckLeaseRemaining();
            }

            //check to see if the license has expired
            if (!lectiveExpired)
            {
                CheckExpiryRemaining();
            }

            return true;
        }

        private void CheckLeaseRemaining()
        {
            //check to see if the lease can be extended for online licenses
            int h_remaining = ((globalOrion.LeaseExpiry - DateTimeOffset.Now).Hours);
            int d_remaining = ((globalOrion.LeaseExpiry - DateTimeOffset.Now).Days);
            string date_remaining = "";
            if (d_remaining > 1) { date_remaining = d_remaining.ToString() + " days."; }
            else if (d_remaining == 1) { date_remaining = d_remaining.ToString() + " day."; }
            else if (d_remaining == 0 && h_remaining > 0) { date_remaining = h_remaining.ToString() + " hours."; }
            else { date_remaining = "a few minutes."; }

            // d_remaining < 15 allows up to 14 days 23 hours. A lease already past gives no
            // dialog.
            if ((CountdownFlag) && globalOrion.LeaseExpiry > DateTimeOffset.Now && d_remaining < 15) //only if lease is within 15 days
            {
                MessageBox.Show("Lease Expiry: " + globalOrion.LeaseExpiry.ToString("yyyy-MM-dd") + ". Your license lease is going to expire in about " + date_remaining + " For Online Activated licenses: Connect to the internet on the day of expiration and relogin to refresh it. For Offline Activated licenses: Contact your system administrator to refresh the lease or contact Selvera support.", "Lease Expiry Countdown", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
        }

        private void CheckExpiryRemaining()
        {
            //check to see if the license has expired
            int h_remaining = ((globalOrion.EntitlementExpiryDate - DateTimeOffset.Now).Hours);
            int d_remaining = ((globalOrion.EntitlementExpiryDate - DateTimeOffset.Now).Days);
            string date_remaining = "";
            if (d_remaining > 1) { date_remaining = d_remaining.ToString() + " days."; }
            else if (d_remaining == 1) { date_remaining = d_remaining.ToString() + " day."; }
            else if (d_remaining == 0 && h_remaining > 0) { date_remaining = h_remaining.ToString() + " hours."; }
            else { date_remaining = "a few minutes."; }

            // Same rule as the lease countdown, but with a 30-day window on the entitlement
            // expiry.
            if ((CountdownFlag) && globalOrion.EntitlementExpiryDate > DateTimeOffset.Now && d_remaining < 30) //only if expiry is within 30 days
            {
                MessageBox.Show("License Expiration: " + globalOrion.EntitlementExpiryDate.ToString("yyyy-MM-dd") + ". Your license is going to expire in about " + date_remaining + " Contact your Selvera representative to purchase an extension of the license.", "License Expiry Countdown", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }

        }

        private bool HandleEntitlementExpired()
        {
            bool validFlag = false;

            MessageBox.Show("Your license expired on " + globalOrion.EntitlementExpiryDate.ToString("yyyy-MM-dd") + ". Contact your Selvera representative to renew the license", "License Expired", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            return validFlag;
        }

        /// <summary>
        /// Seats taken while the server was unreachable are recorded as ONLINEDOWN. Once the
        /// licence is valid online again, each such seat is taken on the server and its line is
        /// marked ONLINE.
        /// </summary>
        private void syncLCKToServer()
        {
            string folderName = FileIO.ProgramDataFolder;
            string lineStr;
            //Removed spaces to avoid spaces in lck file, which would mess up the read and parsing
            string fileName = folderName + Regex.Replace(ProductName, @"\s", string.Empty) + ".lck";
            if (File.Exists(fileName))
            {
                string fileContents = String.Empty;
                using (StreamReader sr = new StreamReader(fileName))
                {
                    while ((lineStr = sr.ReadLine()) != null)
                    {
                        // Fields are user, terminal, pool, login type, and time, as written by
                        // IncrementLckFileEP.
                        string[] lineVal = lineStr.Split(',');
                        if (lineVal.Length > 3)
                        {
                            if (lineVal[3] == ONLINEDOWN && globalOrion.State == ActivationState.Active && globalOrion.Mode != ActivationMode.Offline) //connection re-estibed
                            {
                                foreach (ActivationFeature feature in globalOrion.Features)
                                {
                                    // A line is only converted while the server still shows a free
                                    // seat in that pool. Otherwise it stays ONLINEDOWN.
                                    if (feature.Key == lineVal[2] && feature.Available > 0)
                                    {
                                        globalOrion.AddToFeature(lineVal[2], 1);
                                        lineVal[3] = ONLINE;
                                    }
                                }
                            }
                            //Write entire file again the using whole TXT containing all lines, Use this to perserve lines for multiple users
                            fileContents += String.Join(",", lineVal);
                            fileContents += "\n";
                        }
                        else
                        {
                            fileContents += lineStr;
                        }
                    }
                }
                // The whole file is rewritten from the rebuilt contents, replacing what was read.
                File.WriteAllText(fileName, fileContents);
            }
        }
        private string getMaintenanceDate()
        {
            //ActivationEntitlement
            string maintDate = "";
            try
            {
                ActivationEntitlementModel Entitlement = globalOrion.GetActivationEntitlement();
                DateTimeOffset date = new DateTimeOffset(Entitlement.MaintenanceExpiryDate, TimeSpan.Zero);
                // The first 10 characters are the yyyy-MM-dd part.
                maintDate = date.ToString("yyyy-MM-dd").Substring(0, 10);

                //The offline ENT is generated for reset count files used for element pool reset counters now has a hasMaintenance flag.
                //If true, Maintenance expiry date will properly show the corresponding serial license key expiry date

                //If 0001 for maintenance date and the product has maintenance, set to actual expiry date. Else leave at 0001 (No Maintenance).
                if (maintDate.Contains(@"0001") && Entitlement.HasMaintenance)
                {
                    maintDate = globalOrion.EntitlementExpiryDate.ToString("yyyy-MM-dd");
                }
            }
            catch (Exception)
            {
            }

            return maintDate;
        }

        private string getOffering()
        {
            string offeringTemp = "";
            try
            {
                // An unregistered licence has no entitlement to read, so Offering stays "".
                if (globalOrion.State != ActivationState.NotActivated)
                {
                    offeringTemp = globalOrion.GetActivationEntitlement().OfferingName;
                }
            }
            catch (Exception)
            {
            }
            return offeringTemp;
        }
        public void LaunchLicenseInfo(string productName)
        {
            try
            {
                // Uses a new instance for the dialog. The closing InitializeLicenseManager then
                // re-points it at ProductNameConfig, not productName.
                globalOrion = new OrionLicensing();
                if (productName.StartsWith("prod_"))
                {
                    globalOrion.InitializeWithProductId(productName, ConfigPath);
                }
                else
                {
                    globalOrion.Initialize(productName, ConfigPath);
                }
                ProductView P = new ProductView(globalOrion);
                P.ShowDialog();
                InitializeLicenseManager(ProductNameConfig);
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Launch License Info Error");
            }
        }

        #region Element Pool Features

        /// <summary>
        /// Returns free seats for the pool, or 0 when no feature has that key.
        /// </summary>
        public int GetTotalRemainingSeats(string ElementPool)
        {
            int seatcount = 0;

            foreach (ActivationFeature feature in globalOrion.Features)
            {
                if (feature.Key == ElementPool)
                {
                    seatcount = (int)feature.Available;
                    break;
                }
            }
            return seatcount;
        }

        /// <summary>
        /// Takes a terminal-server seat for Username in the pool. Outside terminal sessions it
        /// returns true without touching any count. A user already logged in on this terminal gets
        /// true without consuming another seat.
        /// </summary>
        public bool IncrementElementPool(string ElementPool, int Amount, string Username)
        {
            bool bSpawned = false;
            //if logged in from server already, remove one from element pool count, throw error for license server down
            string FunctionType = OFFLINE;

            CommonLocations commonLocs = new CommonLocations();
            Terminal_Name = commonLocs.terminal_name();
            // This releases the COM object.
            commonLocs = null;
            GC.Collect();

            // Read from the lock file before initialisation, so it reflects local records even if
            // the server call fails.
            bool userLoggedIn = FileIO.IsUserLoggedIn(Username, Terminal_Name, ElementPool, ProductName);

            try
            {
                InitializeLicenseManager(ProductNameConfig);
                if (globalOrion.Mode != ActivationMode.Offline)
                {
                    foreach (ActivationFeature feature in globalOrion.Features)
                    {
                        if (feature.Key == ElementPool)
                        {
                            
                            //Only for Terminal server
                            if (!IsRunningOnTerminalServer())
                            {
                                return true;
                            }

                            // Amount seats are taken on the server, but the lock file records one
                            // line per user.
                            if (!userLoggedIn && feature.Available > 0)
                            {
                                globalOrion.AddToFeature(ElementPool, Amount);
                                FunctionType = ONLINE;
                                bSpawned = true;
                                break;
                            }
                            else if (!userLoggedIn)
                            {
                                // No free seat for a new user, so false is returned.
                                break;
                            }
                            else
                            {
                                FunctionType = ONLINE;
                                bSpawned = true;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // If the server is unreachable but the cached state is valid, seats are counted
                // from the ONLINEDOWN lines in the lock file instead.
                if (e.Source.Contains("mscorlib") && globalOrion.State == ActivationState.Active)
                {
                    FunctionType = ONLINEDOWN;
                    if (IsLocalEPAvailable(ElementPool, FunctionType))
                    {
                        //Since license server may be down, used cached lck file to determining if seats are available
                        bSpawned = true;
                    }
                }

                FileIO.LogMessage("IncrementElementPool() " + e.Message);
                if (e.InnerException != null)
                {
                    FileIO.LogMessage(e.InnerException.ToString());
                }
            }

            // Offline licences on a terminal server always grant the seat and record it as
            // OFFLINE.
            if (globalOrion.Mode == ActivationMode.Offline)
            {
                //Only for Terminal server
                if (!IsRunningOnTerminalServer())
                {
                    return true;
                }

                FunctionType = OFFLINE;
                bSpawned = true;
            }

            if (bSpawned)
            {
                // Only new users get a lock-file line, so repeated logins do not duplicate it.
                if (!userLoggedIn)
                {
                    IncrementLckFileEP(Username, ElementPool, FunctionType);
                }
            }

            return bSpawned;
        }

        /// <summary>
        /// True when the pool's cached Available exceeds the number of ONLINEDOWN users recorded
        /// locally. For example, 5 available with 5 recorded gives false.
        /// </summary>
        private bool IsLocalEPAvailable(string ElementPool, string LoginType)
        {
            bool bAvail = false;

            foreach (ActivationFeature feature in globalOrion.Features)
            {
                if (feature.Key == ElementPool)
                {
                    if (feature.Available > 0)
                    {
                        int total = (int)feature.Available;
                        int usedelementpools = FileIO.GetUserOnlineDownFromLCK(ElementPool, ProductName);
                        if (total > usedelementpools)
                        {
                            bAvail = true;
                        }
                    }
                }
            }
            return bAvail;
        }

        private void IncrementLckFileEP(string Username, string ElementPool, string LoginType)
        {
            // delimeted by comma
            string lineToWrite = Username + "," + Terminal_Name + "," + ElementPool + "," + LoginType + "," + DateTime.Now.ToString("G");
            FileIO.AddUserToLockFile(lineToWrite, ProductName);
        }

        /// <summary>
        /// Releases the user's seat. On a console session it returns at once and touches nothing.
        /// </summary>
        public void DecrementElementPool(string ElementPool, int Amount, string Username)
        {
            CommonLocations commonLocs = new CommonLocations();
            // Use the COM object.
            Terminal_Name = commonLocs.terminal_name();
            string serverName = commonLocs.server_name();
            // This releases the COM object.
            commonLocs = null;
            GC.Collect();

            if (Terminal_Name == serverName)
            {
                return;
            }

            try
            {
                InitializeLicenseManager(ProductNameConfig);
                if (globalOrion.State != ActivationState.NotActivated && globalOrion.State != ActivationState.Uninitialized && globalOrion.Mode != ActivationMode.Offline) //online, only if valid state
                {
                    foreach (ActivationFeature feature in globalOrion.Features)
                    {
                        if (feature.Key == ElementPool)
                        {
                            // A server seat is released only if some are in use and the user was
                            // not recorded as ONLINEDOWN, since those never took a server seat.
                            if (feature.Available < feature.Total && !FileIO.IsUserLoggedInOnlineDOWN(Username, Terminal_Name, ElementPool, ProductName))
                            {
                                globalOrion.RemoveFromFeature(ElementPool, Amount);
                            }
                            
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // On a connection failure for an ONLINE user, it returns early, so the lock-file
                // line is kept.
                if (e.Source.Contains("mscorlib") && globalOrion.State == ActivationState.Active && FileIO.IsUserLoggedInOnline(Username, Terminal_Name, ElementPool, ProductName))
                {
                    //dont save to log file if this is a failed server connection
                    return;
                }

                FileIO.LogMessage("DecrementElementPool() "+e.Message);
                if (e.InnerException != null)
                {
                    FileIO.LogMessage(e.InnerException.ToString());
                }
            }
            //remove from lck file either way
            DecrementLockFileEP(Username, ElementPool);
        }
        private void DecrementLockFileEP(string Username, string ElementPool)
        {
            // The trailing comma closes the pool field, so one pool name does not match as the
            // prefix of another.
            string lineToRemove = Username + "," + Terminal_Name + "," + ElementPool + ",";
            FileIO.RemoveUserFromLockFile(lineToRemove, ProductName);
        }
        public void ResetAllElementPools()
        {
            try
            {
                InitializeLicenseManager(ProductNameConfig);

                foreach (ActivationFeature feature in globalOrion.Features)
                {
                    if (feature.Type == FeatureType.ElementPool)
                    {
                        // Seats in use equal Total minus Available. For example, 10 total and 7
                        // available releases 3.
                        long amount2DecrementBy = feature.Total - feature.Available;
                        if (amount2DecrementBy > 0)
                        {
                            globalOrion.RemoveFromFeature(feature.Key, (int)amount2DecrementBy);
                        }
                    }
                }

                // The local user file is emptied after the server counts are reset.
                FileIO.ClearLockFile(ProductNameConfig);
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Error");
            }
        }

        #endregion

        public IEnumerable<string> GetFeatures()
        {
            List<string> features = new List<string>();
            try
            {
                //init orion and set product name
                InitializeLicenseManager(ProductNameConfig);

                //add all features to the list
                foreach (ActivationFeature feature in globalOrion.Features)
                {
                    // Only active feature-flag features are listed. Element pools are excluded.
                    if (feature.Type == FeatureType.Bool && feature.Active == 1)
                    {
                        features.Add(feature.Key);
                    }
                }
            }
            catch (Exception e)
            {
                ErrorMsg.ShowMessage(e, "Error");
            }
            // On error the list is returned empty, or with whatever was added before the failure.
            return features;
        }
    }
}
