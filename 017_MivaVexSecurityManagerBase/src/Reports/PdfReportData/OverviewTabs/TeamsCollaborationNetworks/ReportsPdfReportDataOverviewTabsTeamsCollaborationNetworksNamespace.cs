namespace MivaVex.SecurityManager.Base.Reports.PdfReportData.OverviewTabs.TeamsCollaborationNetworks
{
    /// <summary>
    /// Holds a namespace that callers name in a using line but take nothing from.
    /// </summary>
    internal static class ReportsPdfReportDataOverviewTabsTeamsCollaborationNetworksNamespace
    {
    }
}
