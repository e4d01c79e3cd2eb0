using System.Configuration;

namespace MivaVex.SecurityManager.Business.Properties
{
    /// <summary>
    /// Application settings of the business layer, read from the host's config file.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// The address of the licensing web service.
        /// </summary>
        [ApplicationScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.String)]
        [DefaultSettingValue("")]
        public string MivaVex_SecurityManager_Business_SecurityService_SecurityService => (string)this[nameof(MivaVex_SecurityManager_Business_SecurityService_SecurityService)];

        /// <summary>
        /// The address of the version web service.
        /// </summary>
        [ApplicationScopedSetting]
        [SettingsSerializeAs(SettingsSerializeAs.String)]
        [DefaultSettingValue("")]
        public string MivaVex_SecurityManager_Business_VersionService_Version => (string)this[nameof(MivaVex_SecurityManager_Business_VersionService_Version)];
    }
}
