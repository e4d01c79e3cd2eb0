/*
 * Permission bit flags: global read 1 and write 2, site read 4 and write 8, exchange log read 16
 * and license report read 32. Combined values are ORed, and the alias block gives further names to
 * single bits or sets.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.Enums
{
    [Flags]
    [TypeScript]
    public enum PointRBSBasePermissionsEnum
    {
        /// <summary>
        /// None (0) is the default and holds no permission bit.
        /// </summary>
        None = 0,

        GlobalRead = 1,
        GlobalWrite = 2,
        GlobalReadWrite = GlobalRead | GlobalWrite,

        SiteRead = 4,
        SiteWrite = 8,
        SiteReadWrite = SiteRead | SiteWrite,

        ExchangeLogRead = 16,
        LicenseReportRead = 32,

        // Names other parts use for the permissions above: each stands for the same bits.
        All = GlobalReadWrite | SiteReadWrite | ExchangeLogRead | LicenseReportRead,
        /// <summary>
        /// All is 3 | 12 | 16 | 32 = 63, every bit; SystemAdministrator equals it.
        /// </summary>
        SystemAdministrator = All,
        Read = GlobalRead,
        View = GlobalRead,
        Basic = GlobalRead,
        ViewPermission = GlobalRead,
        ViewActionsReports = GlobalRead,
        ViewInactiveContent = GlobalRead,
        ViewLifecycleManagementDashboard = GlobalRead,
        ViewResourceProvisionRequests = GlobalRead,
        ViewResourceProvisionTemplates = GlobalRead,
        Reports_Lifecycle = GlobalRead,
        ManageAccess_ViewReport = GlobalRead,
        Write = GlobalWrite,
        Manage = GlobalWrite,
        Managed = GlobalWrite,
        ManageAccess = GlobalWrite,
        Admin = GlobalReadWrite,
        ServicesToolsProcessReadWrite = GlobalReadWrite,
        Licenses = LicenseReportRead,
        Licenses_Read = LicenseReportRead,
        ManageLicense = LicenseReportRead,
        /// <summary>
        /// TENANT_CONFIGURATION and USERS equal 32, the license report read bit.
        /// </summary>
        TENANT_CONFIGURATION = LicenseReportRead,
        USERS = LicenseReportRead,
        ReadRules = ExchangeLogRead
    }
}
