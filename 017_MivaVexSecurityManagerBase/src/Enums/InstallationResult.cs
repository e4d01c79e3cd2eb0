/*
 * Installation outcomes, implicitly numbered from 0 (Success) to 6 (MajorUpgrade).
 */
namespace MivaVex.SecurityManager.Base.Enums
{
    public enum InstallationResult
    {
        Success , Error, NotSupportedVersionOfSqlServer, EmptyDatabase, DatabaseExists, UpgradeFailed, MajorUpgrade
    }
}
