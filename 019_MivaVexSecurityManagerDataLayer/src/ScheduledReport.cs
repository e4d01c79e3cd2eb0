/*
 * Entity for one report in a scheduled report set, holding its report id, name, filters hash, URL
 * and format code, with a link back to its set.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class ScheduledReport
    {
        public int ID { get; set; }
        public int ScheduledReportSetID { get; set; }
        public int ReportID { get; set; }
        public string ReportName { get; set; }
        public string FiltersHash { get; set; }
        public string ReportUrl { get; set; }
        public int ReportFormat { get; set; }
    
        public virtual ScheduledReportSet ScheduledReportSet { get; set; }
    }
}
