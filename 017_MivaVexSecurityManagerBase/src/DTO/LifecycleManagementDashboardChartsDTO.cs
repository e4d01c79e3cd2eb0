/*
 * Chart counts for the lifecycle dashboard: a non-null total of reviews, plus counts for archived,
 * deleted, kept and unresolved ones that are nullable and carry TypeScriptIsNullable.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class LifecycleManagementDashboardChartsDTO
    {
        public int TotalLifecycleReviews { get; set; }
        
        [TypeScriptIsNullable]
        public int? ArchivedAction { get; set; }

        [TypeScriptIsNullable]
        public int? DeletedAction { get; set; }

        [TypeScriptIsNullable]
        public int? KeptAction { get; set; }

        [TypeScriptIsNullable]
        public int? Unresolved { get; set; }

    }
}
