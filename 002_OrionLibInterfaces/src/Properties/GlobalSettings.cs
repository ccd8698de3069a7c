namespace OrionLib.Properties
{
    /// <summary>
    /// Settings a site may change: LoadConfiguration writes them to OrionLib.config on the first
    /// run and reads that file back over these defaults on every start.
    /// </summary>
    internal sealed class GlobalSettings : global::System.Configuration.ApplicationSettingsBase
    {
        private static GlobalSettings defaultInstance = (GlobalSettings)Synchronized(new GlobalSettings());

        public static GlobalSettings Default => defaultInstance;

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("http://localhost:8765/")]
        public string Licensing_Api_URL => (string)this["Licensing_Api_URL"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("False")]
        public string Http_Logging => (string)this["Http_Logging"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("Warning")]
        public string Log_Level => (string)this["Log_Level"];
    }
}
