/*
 * Holds the document activity dashboard report's result: hit and unique-document totals, each
 * site's hits by date, and the top documents and visitors.
 */
using System.Collections.Generic;

namespace MivaVex.Point.Voyager
{
    public class DocumentActivityDashboardReport
    {
        public int DocumentHitsTotal { get; set; }
        public int UniqueDocumentsCount { get; set; }
        public IEnumerable<SiteHitHistory> SitesHitHistory { get; set; }
        public IEnumerable<TopVisitedObjectEntry> TopDocuments { get; set; }
        public IEnumerable<TopUser> TopVisitors { get; set; }
    }
}
