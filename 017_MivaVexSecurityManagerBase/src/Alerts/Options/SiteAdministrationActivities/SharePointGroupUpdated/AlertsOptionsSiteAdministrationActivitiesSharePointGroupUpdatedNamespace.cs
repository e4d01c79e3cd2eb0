namespace MivaVex.SecurityManager.Base.Alerts.Options.SiteAdministrationActivities.SharePointGroupUpdated
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class AlertsOptionsSiteAdministrationActivitiesSharePointGroupUpdatedNamespace
    {
    }
}
