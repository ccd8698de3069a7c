/*
 * Keeps plain-text lock files, one per product, and a shared log file, all inside one fixed
 * folder. A lock file's name is the product name with every whitespace character removed, plus
 * ".lck", so "My Product" becomes "MyProduct.lck". AddUserToLockFile appends comma-separated user
 * records one per line. The query methods scan those lines and match by case-insensitive substring
 * rather than by parsed field. RemoveUserFromLockFile rewrites the file without the matching
 * lines, and ClearLockFile empties it. Every method rebuilds the path from ProgramDataFolder on
 * each call and holds no other state.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using SelreRa.Models;

namespace SelreRa.Utilities
{
    internal static class FileIO
    {
        #region Folders/files

        /// <summary>
        /// The trailing backslash lets file names be appended by plain concatenation.
        /// LogFileFullPath is built once, when the class is first initialized, so changing
        /// ProgramDataFolder later does not move the log file.
        /// </summary>
        public static string ProgramDataFolder = @"C:\ProgramData\Selvera\SelreRa\";
        public static string LogFileFullPath = ProgramDataFolder + "DCLM.log";

        #endregion

        #region LCKfunctions
        public static void AddUserToLockFile(string InputString, string ProdName)
        {
            // AppendText creates the file if it does not exist. InputString is written as one line
            // exactly as given, so the caller decides the record format that the readers below
            // depend on.
            using (StreamWriter sw = new FileInfo(ProgramDataFolder + Regex.Replace(ProdName, @"\s", string.Empty) + ".lck").AppendText())
            {
                sw.WriteLine(InputString);
            }

        }

        public static void RemoveUserFromLockFile(string SearchString, string ProdName)
        {
            string filePath = ProgramDataFolder + Regex.Replace(ProdName, @"\s", string.Empty) + ".lck";
           
            if (File.Exists(filePath))
            {
                // All lines are read into memory before WriteAllLines replaces the file. A line is
                // dropped if it contains SearchString anywhere, ignoring case, so "BOB" removes
                // both "bob,..." and "BOBBY,..." lines. An empty SearchString matches every line
                // and removes them all.
                IEnumerable<string> newLines = File.ReadAllLines(filePath).Where(line => !line.ToUpperInvariant().Contains(SearchString.ToUpperInvariant()));
                File.WriteAllLines(filePath, newLines);
            }
        }

        public static void ClearLockFile(string prodName)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(prodName, @"\s", string.Empty) + ".lck";
            if (File.Exists(lockFileFullPath))
            {
                // SetLength(0) truncates the file to zero bytes but keeps it in place. A missing
                // file is left missing.
                FileStream file1 = File.Open(lockFileFullPath, FileMode.Open);
                file1.SetLength(0);
                file1.Close();
            }
        }

        public static int GetUserOnlineDownFromLCK(string ElementPool, string ProdName)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(ProdName, @"\s", string.Empty) + ".lck";
            // This counts every line that contains "<pool>,ONLINEDOWN" anywhere, ignoring case. It
            // returns 0 when the file is missing.
            string userValue = ElementPool + ",ONLINEDOWN";
            int counter = 0;

            if (File.Exists(lockFileFullPath))
            {
                string line;

                using (StreamReader file = new StreamReader(lockFileFullPath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.ToUpperInvariant().Contains(userValue.ToUpperInvariant()))
                        {
                            counter++;
                        }
                    }
                }

            }
            return counter;
        }

        public static void GetUsers(string ProdName, List<CurrentUsers> currentUsers)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(ProdName, @"\s", string.Empty) + ".lck";
            if (File.Exists(lockFileFullPath))
            {
                string line;

                using (StreamReader file = new StreamReader(lockFileFullPath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        // A line needs at least three comma-separated fields to become an entry.
                        // Shorter lines are skipped, and fields after the third are ignored.
                        string[] user = line.Split(',');
                        if (user.Length > 2)
                        {
                            // The third field loses any "_UserCount" text. Entries are appended to
                            // the caller's list, which is not cleared first.
                            CurrentUsers instance = new CurrentUsers(user[0], user[1], user[2].Replace("_UserCount", ""));
                            currentUsers.Add(instance);
                        }
                    }
                }

            }
        }

        public static bool IsUserLoggedIn(string username, string terminal_name, string elementPool, string prodName)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(prodName, @"\s", string.Empty) + ".lck";
            // The match is a case-insensitive substring match, with the first hit ending the scan.
            // It therefore succeeds whatever status follows the three fields. For the same reason,
            // pool "A" also matches a line holding pool "AB".
            string userValue = username + "," + terminal_name + "," + elementPool;
            bool flag = false;
            if (File.Exists(lockFileFullPath))
            {
                string line;

                using (StreamReader file = new StreamReader(lockFileFullPath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.ToUpperInvariant().Contains(userValue.ToUpperInvariant()))
                        {
                            flag = true;
                            break;
                        }
                    }
                }

            }

            return flag;
        }

        public static bool IsUserLoggedInOnline(string username, string terminal_name, string elementPool, string prodName)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(prodName, @"\s", string.Empty) + ".lck";
            // The comma after ONLINE stops ONLINEDOWN records from matching. In
            // "u,t,p,ONLINEDOWN," the text after "u,t,p,ONLINE" is "D", not ",".
            string userValue = username + "," + terminal_name + "," + elementPool + ",ONLINE,";
            bool flag = false;
            if (File.Exists(lockFileFullPath))
            {
                string line;

                using (StreamReader file = new StreamReader(lockFileFullPath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.ToUpperInvariant().Contains(userValue.ToUpperInvariant()))
                        {
                            flag = true;
                            break;
                        }
                    }
                }

            }

            return flag;
        }

        public static bool IsUserLoggedInOnlineDOWN(string username, string terminal_name, string elementPool, string prodName)
        {
            string lockFileFullPath = ProgramDataFolder + Regex.Replace(prodName, @"\s", string.Empty) + ".lck";
            // Unlike GetUserOnlineDownFromLCK, this key includes the trailing comma and all three
            // leading fields.
            string userValue = username + "," + terminal_name + "," + elementPool + ",ONLINEDOWN,";
            bool flag = false;
            if (File.Exists(lockFileFullPath))
            {
                string line;

                using (StreamReader file = new StreamReader(lockFileFullPath))
                {
                    while ((line = file.ReadLine()) != null)
                    {
                        if (line.ToUpperInvariant().Contains(userValue.ToUpperInvariant()))
                        {
                            flag = true;
                            break;
                        }
                    }
                }

            }

            return flag;
        }
        #endregion

        #region LOGfunctions


        public static void LogMessage(string sMessage)
        {
            // The timestamp uses the current culture's default date and time format, so the log
            // text varies by machine settings.
            string curDate = DateTime.Now.ToString();
            using (StreamWriter sw = new FileInfo(LogFileFullPath).AppendText())
            {
                sw.WriteLine(curDate + ": " + sMessage);
            }

        }

        #endregion
    }
}
