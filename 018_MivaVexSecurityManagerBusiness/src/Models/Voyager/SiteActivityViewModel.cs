/*
 * One site's activity, with its name, URL, a string SiteId beside an integer SiteDbId, hits and
 * unique visitor count.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SiteActivityViewModel
    {
        public string Name { get; set; }
        public string Url { get; set; }
        public string SiteId { get; set; }
        public int SiteDbId { get; set; }
        public int Hits { get; set; }
        public int UniqueVisitorsCount { get; set; }
    }
}
