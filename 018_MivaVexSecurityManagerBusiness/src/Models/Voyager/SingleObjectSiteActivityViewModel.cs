/*
 * Site activity for one object: time of last activity, total hits, unique visitors, and visitor
 * and hit counts keyed by a date string.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleObjectSiteActivityViewModel : ISpAnalyticsSingleObjectSubReportViewModel
    {
        public ActivityDateTime LastActivity { get; set; }
        public int TotalHits { get; set; }
        public int UniqueVisitors { get; set; }
        public Dictionary<string, int> UniqueVisitorsByDate { get; set; }
        public Dictionary<string, int> HitsByDate { get; set; }
        /// <summary>
        /// Only TotalHits decides emptiness, and UniqueVisitors is not consulted.
        /// </summary>
        public bool IsEmpty => TotalHits == 0;
    }
}
