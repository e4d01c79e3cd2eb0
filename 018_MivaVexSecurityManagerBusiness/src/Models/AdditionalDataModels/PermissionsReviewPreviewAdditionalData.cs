/*
 * Preview figures for a permissions review: the next review date, the number of email recipients
 * and the number of orphaned sites.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.Models.AdditionalDataModels
{
    [TypeScript]
    public class PermissionsReviewPreviewAdditionalData
    {
        public DateTime NextReviewDate { get; set; }
        public int EmailRecipientsCount { get; set; }
        public int OrphanedSitesCount { get; set; }
    }
}
