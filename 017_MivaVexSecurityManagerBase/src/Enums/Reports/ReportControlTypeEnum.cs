/*
 * Report control kinds: the first six take implicit values 0 to 5, the rest have explicit numbers
 * 6 to 49 without gaps, and five aliases reuse existing values.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Reports
{
    [TypeScript]
    public enum ReportControlTypeEnum
    {
        /// <summary>
        /// TreeGrid is 0, so default(ReportControlTypeEnum) is TreeGrid, and also Tree and
        /// TreeList, not None.
        /// </summary>
        TreeGrid,
        QuickGrid,
        CompositeReport,
        PivotGrid,
        CustomReport,
        NetworkGraph,
        /// <summary>
        /// Grid = 6 continues the implicit run that ended with NetworkGraph at 5.
        /// </summary>
        Grid = 6,
        Chart = 7,
        AnalyticsDetail = 8,
        AnalyticsMultiDateRange = 9,
        AnalyticsSiteActivity = 10,
        AuditControl = 11,
        ChartReport = 12,
        Chart_DoubleLine = 13,
        ContentAnalytics = 14,
        ContentTypeForSitesAndServices = 15,
        DashboardCard = 16,
        Datagrid = 17,
        Dataset = 18,
        DetailsView = 19,
        DrillDownReport = 20,
        Dropdown = 21,
        Files = 22,
        FlatTree = 23,
        GRID_CELL = 24,
        GridAndReportView = 25,
        GridDetails = 26,
        GridOnly = 27,
        GridOrListReport = 28,
        HistoricReports = 29,
        HtmlViewer = 30,
        List = 31,
        ListLike = 32,
        MainPage = 33,
        /// <summary>
        /// None is 34, not 0; code that treats the default value as "no control" gets TreeGrid
        /// instead.
        /// </summary>
        None = 34,
        PermissionsReviewTaskReport = 35,
        ReportOnly = 36,
        ReportTile = 37,
        ReportViewer = 38,
        ReportWithOnlyFilters = 39,
        Separate = 40,
        Site = 41,
        Standard = 42,
        StaticGrid = 43,
        Straightforward = 44,
        Summary = 45,
        Table = 46,
        Tenant = 47,
        View = 48,
        WidgetLike = 49,

        // Names other parts use for the members above: each stands for the same value.
        TreeList = TreeGrid,
        Tree = TreeGrid,
        Custom = CustomReport,
        /// <summary>
        /// Dashboard and Dashboards both equal CompositeReport, which is 2.
        /// </summary>
        Dashboard = CompositeReport,
        Dashboards = CompositeReport
    }
}
