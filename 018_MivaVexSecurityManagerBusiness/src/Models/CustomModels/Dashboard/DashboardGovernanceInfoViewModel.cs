/*
 * Groups the dashboard's permissions review tile and lifecycle management tile into one object
 * tagged with the TypeScript attribute.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class DashboardGovernanceInfoViewModel
    {
        public PermissionsReviewTileViewModel PermissionsReview { get; set; }

        public LifecycleManagementTileViewModel LifecycleManagement { get; set; }
    }
}
