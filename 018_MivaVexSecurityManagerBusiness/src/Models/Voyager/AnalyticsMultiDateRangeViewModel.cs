/*
 * Pairs two values of one type, for a 30-day and a 7-day window.
 */
namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    public class AnalyticsMultiDateRangeViewModel<T>
    {
        public T Last30Days { get; set; }
        public T Last7Days { get; set; }
    }
}
