/*
 * Two models for top-visited lists. One is an object identified by URL, site id, object id and
 * database id. The other is an entry that wraps that object with total and unique hit counts.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{

    [TypeScript]
    public class TopVisitedObjectViewModel
    {
        public string Url { get; set; }
        public string SiteId { get; set; }
        public string ObjectId { get; set; }
        public int ObjectDbId { get; set; }
        public string DisplayName { get; set; }
    }

    [TypeScript]
    public class TopVisitedObjectEntryViewModel
    {
        public TopVisitedObjectViewModel Object { get; set; }
        public int Hits { get; set; }
        public int UniqueHits { get; set; }
    }
}
