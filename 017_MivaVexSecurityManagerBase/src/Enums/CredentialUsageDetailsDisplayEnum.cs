/*
 * Display categories for credential usage details, numbered from 1; zero, the enum default, has no
 * name.
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public enum CredentialUsageDetailsDisplayEnum
    {
        SiteCollection = 1,
        UnifiedGroup = 2,
        Team = 3,
        OneDrive = 4,
        SpOnlineTenant = 5,
        SpOnPremTenant = 6
    }
}
