namespace MivaVex.SecurityManager.SPO.Model.Beta.Reports
{
    /// <summary>
    /// All available datapoints. Some lists of users generate the same report, but with different datepoints, affecting the outputted requests
    /// </summary>
    public enum ReportDateRangeEnum
    {
        /// <summary>
        /// Each value is its day count, so casting to int gives the number of days.
        /// </summary>
        D7 = 7,
        D30 = 30,
        D90 = 90,
        D180 = 180,
    }
}
