/*
 * Read-only view over application settings, with one getter per group: general, audit, tenant,
 * license, throttling, inactive content, app info, email and license reports. No setters are
 * declared, so consumers can only read each group.
 */
using MivaVex.SecurityManager.Base.DTO.Settings.Email;
using MivaVex.SecurityManager.Base.DTO.Settings.InactiveContent;

namespace MivaVex.SecurityManager.Base.DTO.Settings
{
    public interface ICachedSettings
    {
        GeneralSettingsDto GeneralSettings { get;  }
        AuditSettingsDto AuditSettings { get;  }
        TenantSpecificSettingsDto TenantSpecificSettings { get; }
        ExtendedLicenseDataDTO PointLicenseSettings { get; }
        MasterThrottlingSettingsDto ThrottlingSettings { get; }
        InactiveContentSettingsDto InactiveContentSettings { get; }
        AppInfoDto AppInfo { get; }
        EmailSettingsDto EmailSettings { get; }
        LicensesReportsSettingsDTO LicensesReportsSettings { get; }
    }
}
