/*
 * Hit counts keyed by a date string for one site or object, identified by site GUID and object id.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SiteHitHistoryViewModel
    {
        /// <summary>
        /// Starts with an empty dictionary, so callers can add entries without creating it first.
        /// </summary>
        public SiteHitHistoryViewModel()
        {
            HitsByDate = new Dictionary<string, int>();
        }
        public string SiteGuid { get; set; }
        public string ObjectId { get; set; }
        public string DisplayName { get; set; }
        public string Url { get; set; }
        public Dictionary<string, int> HitsByDate { get; set; }
    }
}
