/*
 * Carries a single figure for an inactive content targeting preview: the count of orphaned sites.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.AdditionalDataModels
{
    [TypeScript]
    public class InactiveContentTargetingPreviewAdditionalData
    {
        public int OrphanedSitesCount { get; set; }
    }
}
