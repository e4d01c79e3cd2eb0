/*
 * One ranked entry in a top pages or documents list: the object's site, id, name and URL, with its
 * total and unique hit counts.
 */
namespace MivaVex.Point.Voyager
{
    public class TopVisitedObjectEntry
    {
        public TopVisitedObject Object { get; set; }
        public int Hits { get; set; }
        public int UniqueHits { get; set; }
        public class TopVisitedObject
        {
            public string Url { get; set; }
            public string SiteId { get; set; }
            public string ObjectId { get; set; }
            public string DisplayName { get; set; }
        }
    }

}
