/*
 * Three setting states stored as a short, with fixed values 0, 1 and 2.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public enum UserMFASettingsEnum : short
    {
        Disabled = 0,
        Enabled = 1,
        Enforced = 2
    }
}
