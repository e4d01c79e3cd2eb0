/*
 * Aggregates every settings section into one object that implements ICachedSettings. Clone makes a
 * shallow copy of the whole object and then swaps in a shallow copy of AccessSettings. This lets
 * top-level access fields change on the copy without touching the original, while every other
 * section stays shared between the two.
 */
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    [TypeScript]
    public class SettingsDto : ICachedSettings
    {
        public GeneralSettingsDto GeneralSettings { get; set; }
        public AuditSettingsDto AuditSettings { get; set; }
        public AccessSettingsDto AccessSettings { get; set; }
        public TenantSpecificSettingsDto TenantSpecificSettings { get; set; }
        public ExtendedLicenseDataDTO PointLicenseSettings { get; set; }
        public MasterThrottlingSettingsDto ThrottlingSettings { get; set; }
        public InactiveContentSettingsDto InactiveContentSettings { get; set; }
        public AppInfoDto AppInfo { get; set; }
        public EmailSettingsDto EmailSettings { get; set; }
        public LicensesReportsSettingsDTO LicensesReportsSettings { get; set; }

        public SettingsDto Clone()
        {
            var result = (SettingsDto) MemberwiseClone();
            // Clone is called on AccessSettings without a null check, so a null AccessSettings
            // makes this line throw NullReferenceException.
            result.AccessSettings = result.AccessSettings.Clone();

            return result;
        }
    }
}
