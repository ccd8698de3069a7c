namespace OrionLib.Properties
{
    /// <summary>
    /// Built-in settings: the tenant, its public key, and one "Prod_" setting per product whose
    /// value is that product's id.
    /// </summary>
    internal sealed class PrivateSettings : global::System.Configuration.ApplicationSettingsBase
    {
        /// <summary>
        /// One synchronized instance is shared by every caller. Every setting here is
        /// application-scoped and exposed through a getter only.
        /// </summary>
        private static PrivateSettings defaultInstance = (PrivateSettings)Synchronized(new PrivateSettings());

        public static PrivateSettings Default => defaultInstance;

        /// <summary>
        /// Placeholder: the tenant's own id is not part of this source.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("tenant_placeholder")]
        public string Tenant => (string)this["Tenant"];

        /// <summary>
        /// Placeholder for the tenant's public RSA key modulus (base64url, 2048 bits). It was made
        /// from a fresh key whose private half was thrown away at once, so request tokens can be
        /// built but no response token will ever pass the signature check.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("reWa3ecRl1S0445FT5djJs8IzPEcp4lzlMSrsiL9M91T4Ane4fo-XIhleIni4_AgCJAtseoCSIS8gw_mcV4DSZ6rQ2kb_FGRoUJ8Y4As5sAkTBIUi72idKqboVariSyTY9g6xM6oqalx3T9skc4FDAHa0E0gBYcEJZh-ynxIZZrWIcvq2jmTAYzMR-fdbesyQRTH0s4bEqXNmDtpXw5APeLdhN0JxefoHVqgOvg9HOnNN249PMgU0reokiZa5EVAvYRWID6wC85FbjFOS-2klBbSPQcIaNjdxjCLK92DAkGbfA2VmILU1ReYajLD8gpS1obUjqHVsinxiBfXCZsLQw")]
        public string Public_Key => (string)this["Public_Key"];

        /// <summary>
        /// The indexer key is the property name, so renaming a property changes which setting it
        /// reads. Each value is the product id for that product.
        /// </summary>
        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_guardian")]
        public string Prod_Guardian => (string)this["Prod_Guardian"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_match_pigment")]
        public string Prod_Match_Pigment => (string)this["Prod_Match_Pigment"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_match_textile")]
        public string Prod_Match_Textile => (string)this["Prod_Match_Textile"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_paint")]
        public string Prod_Paint => (string)this["Prod_Paint"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_process")]
        public string Prod_Process => (string)this["Prod_Process"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_ticket")]
        public string Prod_Ticket => (string)this["Prod_Ticket"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_tools")]
        public string Prod_Tools => (string)this["Prod_Tools"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_tools_sv")]
        public string Prod_Tools_SV => (string)this["Prod_Tools_SV"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_weigh")]
        public string Prod_Weigh => (string)this["Prod_Weigh"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_sort")]
        public string Prod_Sort => (string)this["Prod_Sort"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_monitor")]
        public string Prod_Monitor => (string)this["Prod_Monitor"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_fleet_configurator")]
        public string Prod_Fleet_Configurator => (string)this["Prod_Fleet_Configurator"];

        [global::System.Configuration.ApplicationScopedSetting]
        [global::System.Configuration.DefaultSettingValue("prod_fleet_viewer")]
        public string Prod_Fleet_Viewer => (string)this["Prod_Fleet_Viewer"];
    }
}
