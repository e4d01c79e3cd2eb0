/*
 * One report within a scheduled report set, with type and format as raw ints, a name, a report URL
 * and a hash of its filters.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.ScheduledReports
{
    public class ScheduledReportInfo
    {
        public int DatabaseId { get; set; }
        public int ScheduledReportSetID { get; set; }
        public int ReportTypeEnumId { get; set; }
        public string ReportName { get; set; }
        public string FiltersHash { get; set; }
        public string ReportUrl { get; set; }
        public int ReportFormat { get; set; }
    }
}
