/*
 * Lifecycle management tile data for the dashboard: an enabled flag and counts of items awaiting
 * response, kept, archived, deleted and requiring attention.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.CustomModels.Dashboard
{
    [TypeScript]
    public class LifecycleManagementTileViewModel
    {
        public bool IsLifeLifecycleManagementEnabled { get; set; }
        public int AwaitingResponse { get; set; }
        public int Kept { get; set; }
        public int Archived { get; set; }
        public int Deleted { get; set; }
        public int RequireAttention { get; set; }
    }
}
