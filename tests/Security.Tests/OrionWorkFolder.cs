using System;
using System.Diagnostics;
using System.IO;
using System.Xml.Serialization;
using OrionLib.Interfaces;

namespace Security.Tests
{
    /// <summary>
    /// A working folder laid out as the program expects under Mono: the license folder, whose
    /// Windows path is one file name here, and OrionLib.config pointing at the stand-in server.
    /// The config folder is one file name for the writer but a nested path for XmlDocument.Load,
    /// which reads it as a URI, so the one name links to the other.
    /// </summary>
    public sealed class OrionWorkFolder : IDisposable
    {
        public const string LicenseFolder = @"C:\ProgramData\Selvera\SelreRa";
        public const string ConfigFile = @"Selvera\Common Files\SelreRa/OrionLib.config";
        private readonly TempFolder _folder = new TempFolder();
        private readonly string _previousDirectory = Environment.CurrentDirectory;

        public OrionWorkFolder(string apiUrl = StandInServer.Url, bool licenseFolder = true)
        {
            Environment.CurrentDirectory = _folder.Path;
            Directory.CreateDirectory("Selvera/Common Files/SelreRa");
            Process.Start("ln", @"-s ""Selvera/Common Files/SelreRa"" ""Selvera\Common Files\SelreRa""").WaitForExit();
            if (licenseFolder)
            {
                Directory.CreateDirectory(LicenseFolder);
            }
            if (apiUrl != null)
            {
                WriteConfig(apiUrl, "False");
            }
        }

        public string Path => _folder.Path;

        public static void WriteConfig(string apiUrl, string httpLogging)
        {
            var configuration = new OrionLicensing.OrionConfiguration();
            configuration.Settings.Add(new OrionLicensing.Setting { Name = "Licensing_Api_URL", Value = apiUrl });
            configuration.Settings.Add(new OrionLicensing.Setting { Name = "Http_Logging", Value = httpLogging });
            configuration.Settings.Add(new OrionLicensing.Setting { Name = "Log_Level", Value = "Critical" });
            using (var writer = new StreamWriter(ConfigFile))
            {
                new XmlSerializer(typeof(OrionLicensing.OrionConfiguration)).Serialize(writer, configuration);
            }
        }

        public void Dispose()
        {
            Environment.CurrentDirectory = _previousDirectory;
            _folder.Dispose();
        }
    }
}
