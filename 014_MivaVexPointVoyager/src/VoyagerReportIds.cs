namespace MivaVex.Point.Voyager
{
    /// <summary>
    /// A list of all the report definition IDs used in Voyager.
    /// </summary>
    internal static class VoyagerReportIds
    {
        /// <summary>
        /// The definition ID of the SharePoint network interactions report.
        /// </summary>
        public const string NetworkInteractions = "NetworkInteractionsReport";

        /// <summary>
        /// The definition ID of the user activity overview report.
        /// </summary>
        public const string UserActivityOverviewReport = "UserActivityOverviewReport";

        /// <summary>
        /// The definition ID of the department activity overview report.
        /// </summary>
        public const string DepartmentActivityOverviewReport = "DepartmentActivityOverviewReport";

        /// <summary>
        /// The definition ID of the page activity overview report.
        /// </summary>
        public const string PageActivityDashboardReport = "PageActivityDashboardReport";

        /// <summary>
        /// The definition ID of the document activity overview report.
        /// </summary>
        public const string DocumentActivityDashboardReport = "DocumentActivityDashboardReport";

        /// <summary>
        /// The definition ID of the user activity overview report.
        /// </summary>
        public const string UserActivityDashboardReport = "UserActivityDashboardReport";

        /// <summary>
        /// The definition ID of the site activity overview report.
        /// </summary>
        public const string SiteActivityDashboardReport = "SiteActivityDashboardReport";

        /// <summary>
        /// The definition ID of the site ranking report.
        /// </summary>
        public const string MostPopularContentReport = "MostPopularContentReport";

        /// <summary>
        /// The definition ID of the SharePoint site content activity report.
        /// </summary>
        public const string SharePointSiteContentActivity = "SharePointSiteContentActivityReport";

        /// <summary>
        /// The definition ID of the active users report.
        /// </summary>
        public const string ActiveUsersReport = "ActiveUsersReport";

        /// <summary>
        /// The definition ID of the single object active users report.
        /// </summary>
        public const string SingleObjectActiveUsersReport = "SingleObjectActiveUsersReport";

        /// <summary>
        /// The definition ID of the single site object activity report.
        /// </summary>
        public const string SingleObjectActivityReport = "SingleObjectActivityReport";

        /// <summary>
        /// The definition ID of the Teams messages dashboard report.
        /// </summary>
        public const string TeamsMessagesDashboardReport = "TeamsMessagesDashboardReport";

        /// <summary>
        /// The definition ID of the Teams general overview dashboard report.
        /// </summary>
        public const string TeamsDashboardGeneralOverviewReport = "TeamsDashboardGeneralOverviewReport";

        /// <summary>
        /// The definition ID of the Teams calls dashboard report.
        /// </summary>
        public const string TeamsDashboardCallsReport = "TeamsDashboardCallsReport";

        /// <summary>
        /// The definition ID of the User Collaboration Overview Report.
        /// </summary>
        public const string UserCollaborationOverviewReport = "UserCollaborationOverviewReport";

        /// <summary>
        /// The definition ID of the Adoption Dashboard report.
        /// </summary>
        public const string AdoptionDashboardReport = "AdoptionDashboardReport";

        /// <summary>
        /// The definition ID of the single object teams report.
        /// </summary>
        public const string SingleObjectTeamsActivityReport = "SingleObjectTeamsActivityReport";
    }
}
