/*
 * Exposes a fixed SharePoint app account name as a constant string.
 */
namespace MivaVex.SecurityManager.Base.Alerts
{
    public static class AlertSystemUsers
    {
        public static string AppSharePoint => "app@sharepoint";
    }
}
