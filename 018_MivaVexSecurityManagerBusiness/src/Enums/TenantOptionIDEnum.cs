/*
 * Per-tenant option IDs starting at 1; the value 0 identifies no option.
 */
namespace MivaVex.SecurityManager.Business.Enums
{
    public enum TenantOptionIDEnum
    {
        LastSyncNotWorkingEmailSentTime = 1,
        EmailSettings = 2
    }
}
