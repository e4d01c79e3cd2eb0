/*
 * Document activity for one object: a count of active documents, the top documents, and counts
 * keyed by a date string.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class SingleObjectDocumentActivityViewModel : ISpAnalyticsSingleObjectSubReportViewModel
    {
        public int TotalActiveDocumentsCount { get; set; }
        public List<TopVisitedObjectEntryViewModel> TopDocuments { get; set; }
        public Dictionary<string, int> ActiveDocumentCountByDate { get; set; }
        /// <summary>
        /// Emptiness is judged by the total alone, not by the list or the dictionary.
        /// </summary>
        public bool IsEmpty => TotalActiveDocumentsCount == 0;
    }
}
