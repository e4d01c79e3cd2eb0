/*
 * Holds the hits by date for one site or object, with HitsByDate starting as an empty list, plus
 * DateVisit, the date-and-count pair that the per-date series in these results use.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class SiteHitHistory
    {
        public SiteHitHistory()
        {
            HitsByDate = new List<DateVisit>();
        }
        public string SiteId { get; set; }
        public string ObjectId { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public List<DateVisit> HitsByDate { get; set; }
    }

    public class DateVisit
    {
        public System.DateTime Date { get; set; }
        public int VisitCount { get; set; }
    }
}
