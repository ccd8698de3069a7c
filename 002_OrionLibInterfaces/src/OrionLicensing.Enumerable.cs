/*
 * Exposes the licensing operations as blocking calls and adds helpers that read settings, convert
 * library data into this library's own models and load configuration. Every public method here
 * takes the machine-wide _mutex, runs the matching async method from the other part of the class
 * on the thread pool, waits for it, and releases the mutex in finally. As a result, calls from any
 * process that opens the same mutex name run one at a time. The Products, Attributes and Features
 * properties rebuild their lists on every read, from PrivateSettings or from the current
 * _activation. The constructor calls LoadConfiguration so that GlobalSettings hold the file's
 * values before anything reads them.
 */
using Microsoft.Extensions.Logging;
using OrionLib.Properties;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Solvera.Licensing.Client;
using Solvera.Licensing.Client.Persistence.Models;

namespace OrionLib.Interfaces
{
    public partial class OrionLicensing
    {
        #region Variables
        /// <summary>
        /// Each read rescans PrivateSettings; the values returned are setting names such as
        /// "Prod_X", not product ids.
        /// </summary>
        public IEnumerable<string> Products => GetProducts();
        /// <summary>
        /// Attributes and Features are rebuilt from _activation on each read, so they reflect the
        /// last loaded state and are empty before initialization.
        /// </summary>
        public IEnumerable<ActivationAttribute> Attributes => GetAttributes();
        public IEnumerable<ActivationFeature> Features => GetFeatures();
        #endregion

        #region Methods
        /// <summary>
        /// Waits for the global mutex, then runs InitializeAsync to completion. Task.Run moves the
        /// async work to a thread-pool thread, so blocking with GetResult cannot deadlock on a
        /// caller's synchronization context. GetResult also rethrows the original exception rather
        /// than an AggregateException. The mutex is released on this same calling thread, as Mutex
        /// requires, because the thread that acquired it owns it.
        /// </summary>
        public void Initialize(string ProductKey, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await InitializeAsync(ProductKey, LicenseFilePath);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                // Released even when the operation throws; otherwise every other caller waiting on
                // the named mutex would stay blocked.
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Same wrapper as Initialize but takes the product id directly. The license file is named
        /// after ProductName, which falls back to this id only when no product key was set earlier.
        /// </summary>
        public void InitializeWithProductId(string ProductId, string LicenseFilePath = @"C:\ProgramData\Selvera")
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await InitializeWithProductIdAsync(ProductId, LicenseFilePath);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
        

        /// <summary>
        /// The methods below follow the same pattern: acquire the mutex, run the async counterpart
        /// on the thread pool, block for its result, then release in finally.
        /// </summary>
        public void Activate(string ActivationCode)
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await ActivateAsync(ActivationCode);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Returns the flag from DeactivateAsync; library exceptions reach the caller unwrapped.
        /// </summary>
        public bool Deactivate()
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await DeactivateAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
        
        /// <summary>
        /// StateMetadata is passed through unchanged and may be null; the token text comes straight
        /// from the library.
        /// </summary>
        public string GenerateOfflineActivationRequestToken(string ActivationCode, string StateMetadata = null)
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await GenerateOfflineActivationRequestTokenAsync(ActivationCode, StateMetadata);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
        public string ActivateOffline(string OfflineActivationResponseToken)
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await ActivateOfflineAsync(OfflineActivationResponseToken);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        public string DeactivateOffline()
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await DeactivateOfflineAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        /// <summary>
        /// Reloads the stored state and then pulls from the server, all under the same lock as
        /// every other call.
        /// </summary>
        public void PullRemoteState()
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await PullRemoteStateAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        public void PullPersistedState()
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await PullPersistedStateAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }


        public bool Refresh()
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await RefreshAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }

        public void RefreshOffline(string OfflineRefreshToken)
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await RefreshOfflineAsync(OfflineRefreshToken);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }


        /// <summary>
        /// Amount goes to the library's feature checkout; RemoveFromFeature below hands the same
        /// kind of amount back through Return.
        /// </summary>
        public void AddToFeature(string FeatureKey, int Amount)
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await AddToFeatureAsync(FeatureKey, Amount);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
        public void RemoveFromFeature(string FeatureKey, int Amount)
        {
            try
            {
                _mutex.WaitOne();
                Task.Run(async () =>
                {
                    await RemoveFromFeatureAsync(FeatureKey, Amount);
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }


        /// <summary>
        /// Returns the entitlement already converted, with missing library values replaced by the
        /// defaults chosen in ConvertToActivationEntitlementModelStruct.
        /// </summary>
        public ActivationEntitlementModel GetActivationEntitlement()
        {
            try
            {
                _mutex.WaitOne();
                return Task.Run(async () =>
                {
                    return await GetActivationEntitlementAsync();
                }).GetAwaiter().GetResult();
            }
            catch
            {
                throw;
            }
            finally
            {
                _mutex.ReleaseMutex();
            }
        }
        #endregion


        #region Helpers
        /// <summary>
        /// Maps a key such as "Prod_X" to its product id, which is stored as that setting's default
        /// value. A name without a setting makes the indexer return null, so this throws rather
        /// than returning empty. InitializeAsync checks for that null before doing the same lookup.
        /// </summary>
        public string GetProductIdFromName(string ProductName)
        {
            return PrivateSettings.Default.Properties[ProductName].DefaultValue.ToString();
        }

        /// <summary>
        /// Collects the names of the PrivateSettings entries that start with "Prod_"; all other
        /// settings are skipped.
        /// </summary>
        private IEnumerable<string> GetProducts()
        {
            List<string> productList = new List<string>();
            foreach (SettingsProperty setting in PrivateSettings.Default.Properties)
            {
                if (setting.Name.StartsWith("Prod_"))
                {
                    productList.Add(setting.Name);
                }
            }

            // OrderBy is deferred but sorts the already filled list, so every enumeration yields
            // the same order. The default string comparer it uses is culture-sensitive.
            return productList.OrderBy(x => x);
        }

        private IEnumerable<ActivationAttribute> GetAttributes()
        {
            try
            {
                List<ActivationAttribute> attributeList = new List<ActivationAttribute>();
                // The null-conditional chain leaves the list empty when there is no activation, no
                // info or no attributes yet, so callers get an empty sequence instead of an
                // exception.
                _activation?.Info?.Attributes?.ToList().ForEach(attr =>
                {
                    // The library's type enum is converted by name, so each of its names must also
                    // exist in AttributeType. An unmatched name makes Enum.Parse throw, and that
                    // exception is logged and rethrown.
                    attributeList.Add(new ActivationAttribute
                    {
                        Key = attr.Key,
                        Value = attr.Value,
                        Type = (AttributeType)Enum.Parse(typeof(AttributeType), attr.Type.ToString())
                    }); ;
                });

                return attributeList;
            }
            catch (Exception ex)
            {
                // Logs the exception and its inner chain, then rethrows with the original stack
                // trace kept.
                PrintExceptions(ex);
                throw;
            }
        }

        private IEnumerable<ActivationFeature> GetFeatures()
        {
            try
            {
                List<ActivationFeature> featList = new List<ActivationFeature>();
                _activation?.Info?.Features?.ToList().ForEach(feat =>
                {
                    // Counters the library leaves null become -1, so a caller can tell an
                    // unreported value from a real zero. For example, Total null and Available 3
                    // give Total -1 and Available 3.
                    featList.Add(new ActivationFeature
                    {
                        Key = feat.Key,
                        Type = (FeatureType)Enum.Parse(typeof(FeatureType), feat.Type.ToString()),
                        Active = feat.Active ?? -1,
                        Available = feat.Available ?? -1,
                        Total = feat.Total ?? -1,
                    });
                });

                return featList;
            }
            catch (Exception ex)
            {
                PrintExceptions(ex);
                throw;
            }
        }

        /// <summary>
        /// Flattens the library entitlement into the local model. Null strings become empty and a
        /// missing HasMaintenance becomes false. Missing dates become 0, while present dates are
        /// stored as UtcTicks, which drops the offset. Plan and the four periods go through the
        /// converters below.
        /// </summary>
        private ActivationEntitlementModel ConvertToActivationEntitlementModelStruct(ActivationEntitlementData aed)
        {
            return new ActivationEntitlementModel
            {
                CustomerName = aed.CustomerName ?? string.Empty,
                CustomerAccountRefId = aed.CustomerAccountRefId ?? string.Empty,
                OrderRefId = aed.OrderRefId ?? string.Empty,
                OfferingName = aed.OfferingName ?? string.Empty,
                Sku = aed.Sku ?? string.Empty,
                ProductName = aed.ProductName ?? string.Empty,
                Plan = ConvertToPlanModelStruct(aed.Plan),
                GracePeriod = ConvertToIntervalStruct(aed.GracePeriod),
                LingerPeriod = ConvertToIntervalStruct(aed.LingerPeriod),
                LeasePeriod = ConvertToIntervalStruct(aed.LeasePeriod),
                OfflineLeasePeriod = ConvertToIntervalStruct(aed.OfflineLeasePeriod),
                HasMaintenance = aed.HasMaintenance ?? false,
                MaintenanceExpiryDate = aed.MaintenanceExpiryDate?.UtcTicks ?? 0,
                SnapshotDate = aed.SnapshotDate?.UtcTicks ?? 0,
            };
        }

        /// <summary>
        /// LicenseType and LicenseStartType are mapped by enum name, so both enum sets must share
        /// member names.
        /// </summary>
        private PlanModel ConvertToPlanModelStruct(Solvera.Licensing.Client.Api.PlanModel pm)
        {
            return new PlanModel
            {
                Name = pm.Name ?? string.Empty,
                LicenseType = (LicenseType)Enum.Parse(typeof(LicenseType), pm.LicenseType.ToString()),
                LicenseStartType = (LicenseStartType)Enum.Parse(typeof(LicenseStartType), pm.LicenseStartType.ToString()),
                LicenseDuration = ConvertToIntervalStruct(pm.LicenseDuration)
            };
        }

        /// <summary>
        /// A null Count becomes 0; the interval type is mapped by name like the other enums.
        /// </summary>
        private Interval ConvertToIntervalStruct(Solvera.Licensing.Client.Api.Interval i)
        {
            return new Interval
            {
                Type = (IntervalType)Enum.Parse(typeof(IntervalType), i.Type.ToString()),
                Count = i.Count ?? 0
            };
        }

        /// <summary>
        /// Makes GlobalSettings reflect an XML file named "&lt;assembly name&gt;.config" under
        /// Program Files (x86)\Selvera\Common Files\SelreRa. Values from the file replace each
        /// setting's DefaultValue, which the rest of the class reads.
        /// </summary>
        private void LoadConfiguration()
        {
            string confPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), @"Selvera\Common Files\SelreRa");
            Assembly a = Assembly.GetExecutingAssembly();
            string confFile = Path.Combine(confPath, a.GetName().Name + ".config");
            // On first run the file is seeded with every GlobalSettings default, so later edits to
            // that file override the built-in values.
            if (!File.Exists(confFile))
            {
                Directory.CreateDirectory(confPath);
                OrionConfiguration appConfigFile = new OrionConfiguration();

                foreach (SettingsProperty setting in GlobalSettings.Default.Properties)
                {
                    appConfigFile.Settings.Add(new Setting { Name = setting.Name, Value = setting.DefaultValue.ToString() });
                }

                XmlSerializer serializer = new XmlSerializer(typeof(OrionConfiguration));
                try
                {
                    using (StreamWriter conFile = new StreamWriter(confFile))
                    {
                        serializer.Serialize(conFile, appConfigFile);
                        conFile.Close();
                    }
                }
                catch (Exception)
                {
                    // A failed write is only reported on the console; the check below then keeps
                    // the built-in defaults.
                    Console.WriteLine($"Failed to create file '{confFile}'");
                }
            }

            // Checked again because the write above may have failed.
            if (File.Exists(confFile))
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.Load(confFile);
                // XmlSerializer writes each Setting with a Name attribute and a Value child
                // element, and an element's InnerText is the text of its children. So <Setting
                // Name="Log_Level"><Value>Warning</Value></Setting> sets Log_Level's default to
                // "Warning".
                var settings = xmlDoc.GetElementsByTagName("Setting");

                foreach (XmlNode setting in settings)
                {
                    string name = setting.Attributes["Name"].InnerText;
                    // Names in the file that the settings class does not define are added at run
                    // time as user-scoped string properties, so the assignment below can find
                    // them.
                    if (GlobalSettings.Default.Properties[name] == null)
                    {
                        SettingsProperty newSetting = new SettingsProperty(name);
                        newSetting.Attributes.Add(typeof(UserScopedSettingAttribute), new UserScopedSettingAttribute());
                        newSetting.PropertyType = typeof(string);
                        GlobalSettings.Default.Properties.Add(newSetting);
                        GlobalSettings.Default.Reload();
                    }
                    // Only DefaultValue changes; no user setting is saved, and every reader in
                    // this class goes through DefaultValue.
                    GlobalSettings.Default.Properties[name].DefaultValue = setting.InnerText;
                }
            }
            else
            {
                Console.WriteLine($"File '{confFile}' not found, loading default settings");
            }
        }

        /// <summary>
        /// Builds the ACL for the named mutex. Everyone may wait on and release it (Synchronize,
        /// Modify), so processes under different accounts share the one lock. An explicit deny
        /// stops any of them from changing its permissions.
        /// </summary>
        private static MutexSecurity MutexSecInit()
        {
            MutexSecurity msec = new MutexSecurity();
            var everyone = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            var rule = new MutexAccessRule(everyone, MutexRights.Modify | MutexRights.Synchronize, AccessControlType.Allow);
            msec.AddAccessRule(rule);
            rule = new MutexAccessRule(everyone, MutexRights.ChangePermissions, AccessControlType.Deny);
            msec.AddAccessRule(rule);

            return msec;
        }

        private void PrintExceptions(Exception ex)
        {
            // Logs only the message and the type name, not the stack trace.
            _logger.LogError($"Error message: '{ex.Message}' of type: '{ex.GetType().Name}'");

            // Recurses down the InnerException chain, one log line per level; for an
            // AggregateException, only its first inner exception is followed.
            if (ex.InnerException != null)
            {
                PrintExceptions(ex.InnerException);
            }
        }
        #endregion
    }
}
