/*
 * Answers whether each related program is installed on this machine. Most checks open a key under
 * HKLM\SOFTWARE\WOW6432Node and read an install-folder value from it. They return true only if the
 * expected executable or library exists in that folder. A few checks skip the registry and test
 * one fixed path under Program Files (x86). The methods share no state, so they can be called in
 * any order. A missing key, a missing value or a missing file all give false rather than an
 * exception from these checks.
 */
using System.IO;
using Microsoft.Win32;

namespace SelreRa.Utilities
{
    internal static class InstalledProducts
    {
        #region Process

        public static bool IsToolsInstalled()
        {
            // OpenSubKey returns null when the key does not exist, which the null check below
            // handles. The using block releases the key handle on every return path, and a null
            // key is allowed in a using statement.
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera TOOLS"))
            {
                if (getPath != null)
                {
                    // GetValue returns null for an absent value, and the ?. operator avoids
                    // calling ToString on that null.
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        // The file name is joined with a single backslash. The stored folder value
                        // is therefore expected to be a directory path.
                        if (File.Exists(InstallPath + "\\SelveraTools.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This key stores its folder under "InstallPath", not "Path" as most of the other keys do.
        /// </summary>
        public static bool IsPaintInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Paint2.0"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("InstallPath")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\Paint.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Presence is judged by a .dll file rather than an .exe.
        /// </summary>
        public static bool IsMatchCOMInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\MatchCom Engine"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\MatchCOM.MatchCOM.dll"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The check succeeds only if this specific launcher executable is found in the key's
        /// "Path" folder.
        /// </summary>
        public static bool IsSortInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Match Textile"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\MatchTextile.DCAppStart.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This uses the same key, value name and file as IsSortInstalled, so the two methods
        /// return the same result.
        /// </summary>
        public static bool IsMonitorInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Match Textile"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\MatchTextile.DCAppStart.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region SpectrumProcess

        public static bool IsToolsSVInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera TOOLS SV"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\SelveraToolsSV.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This reads the same key as IsSortInstalled but requires a different executable in that
        /// folder. As a result, the two methods can disagree.
        /// </summary>
        public static bool IsMatchTextileInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Match Textile"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\MatchTextile.ColorLab.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// The registry is not consulted here. An installation in any folder other than this exact
        /// path is reported as not installed.
        /// </summary>
        public static bool IsGuardianInstalled()
        {
            if (File.Exists(@"C:\Program Files (x86)\Datacolor\Spectrum\Selvera Guardian 2\Guardian.exe"))
            {
                return true;
            }
            return false;
        }

        public static bool IsFleetViewerInstalled()
        {

            if (File.Exists(@"C:\Program Files (x86)\Datacolor\Spectrum\Selvera Guardian 2 FleetViewer\FleetViewer.exe"))
            {
                return true;
            }
            return false;
        }

        public static bool IsFleetConfiguratorInstalled()
        {
            if (File.Exists(@"C:\Program Files (x86)\Datacolor\Spectrum\Selvera Guardian 2 FleetConfigurator\FleetConfigurator.exe"))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The folder is read from the "Dir" value.
        /// </summary>
        public static bool IsProcessInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Process"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Dir")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\SelveraProcess.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This opens the same key as IsProcessInstalled but reads "Path" instead of "Dir" and
        /// looks for a different executable. The two results can therefore differ when only one of
        /// the values is set.
        /// </summary>
        public static bool IsTicketInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Process"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\SelveraTicket.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region SpectrumWeigh



        public static bool IsWeighInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Weigh"))
            {
                if (getPath != null)
                {
                    string InstallPath = getPath.GetValue("Path")?.ToString();
                    if (InstallPath != null)
                    {
                        if (File.Exists(InstallPath + "\\SelveraWeigh.exe"))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        #endregion

        #region MatchPigment

        /// <summary>
        /// The fixed default folder is checked only when the key or its "Path" value is absent. If
        /// the value exists, only that folder is tried. For example, if "Path" points to D:\Apps
        /// and FormCent.exe is not there, the result is false even when the default folder holds
        /// the file.
        /// </summary>
        public static bool IsMatchPigmentInstalled()
        {
            using (RegistryKey getPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\Selvera\Selvera Match Pigment"))
            {
                if (getPath != null)
                {
                    string installPdirPath = getPath.GetValue("Path")?.ToString();
                    if (installPdirPath != null)
                    {
                        if (File.Exists(installPdirPath + @"\FormCent.exe"))
                        {
                            return true;
                        }
                    }
                    else if (File.Exists(@"C:\Program Files (x86)\Datacolor\Spectrum\Selvera Match Pigment\FormCent.exe"))
                    {
                        return true;
                    }
                }
                else if (File.Exists(@"C:\Program Files (x86)\Datacolor\Spectrum\Selvera Match Pigment\FormCent.exe"))
                {
                    return true;
                }
            }
            return false;
        }

        #endregion
    }
}
