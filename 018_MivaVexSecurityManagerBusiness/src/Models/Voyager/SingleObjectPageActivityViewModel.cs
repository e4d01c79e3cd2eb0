/*
 * Page activity for one object: the total of active pages, the top pages, and page counts keyed by
 * a date string.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleObjectPageActivityViewModel : ISpAnalyticsSingleObjectSubReportViewModel
    {
        public int TotalActivePagesCount { get; set; }
        public List<TopVisitedObjectEntryViewModel> TopPages { get; set; }
        public Dictionary<string, int> ActivePagesCountByDate { get; set; }
        /// <summary>
        /// Empty whenever the total is zero, whatever the collections hold.
        /// </summary>
        public bool IsEmpty => TotalActivePagesCount == 0;
    }
}
