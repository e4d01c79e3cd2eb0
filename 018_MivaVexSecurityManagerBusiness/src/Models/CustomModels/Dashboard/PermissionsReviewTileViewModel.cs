/*
 * Permissions review tile data for the dashboard: whether reviews are enabled and whether one is
 * currently active, the next start time, past and current completion percentages, and the current
 * end time. Each of the times and percentages may be null.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class PermissionsReviewTileViewModel
    {
        public bool IsPermissionsReviewEnabled { get; set; }
        public bool IsPermissionsReviewCurrentlyActive { get; set; }
        [TypeScriptIsNullable]
        public DateTime? NextReviewStartTime { get; set; }
        [TypeScriptIsNullable]
        public int? PastReviewCompletionPercentage { get; set; }
        [TypeScriptIsNullable]
        public int? CurrentReviewCompletionPercentage { get; set; }
        [TypeScriptIsNullable]
        public DateTime? CurrentReviewEndTime { get; set; }
    }
}
