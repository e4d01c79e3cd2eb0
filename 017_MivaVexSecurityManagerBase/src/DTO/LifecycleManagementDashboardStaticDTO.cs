/*
 * Summary counts for the lifecycle dashboard: non-null totals of inactive resources and of those
 * needing admin action, with nullable counts for teams, groups and sites.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class LifecycleManagementDashboardStaticDTO
    {
        public int TotalInactiveResources { get; set; }

        [TypeScriptIsNullable]
        public int? InactiveTeams { get; set; }

        [TypeScriptIsNullable]
        public int? InactiveGroups { get; set; }

        [TypeScriptIsNullable]
        public int? InactiveSites { get; set; }
        
        public int RequireAdminAction { get; set; }
    }
}
