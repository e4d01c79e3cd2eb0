/*
 * Extends a governance permissions review with completed-of-total progress for four site kinds:
 * classic sites, groups, teams and OneDrives. Each kind has its own TasksProgress.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Tasks
{
    [TypeScript]
    public class GovernanceActiveScheduledPermissionsReviewDTO : GovernancePermissionsReviewDTO
    {
        public TasksProgress ClassicSites { get; set; }

        public TasksProgress Groups { get; set; }

        public TasksProgress Teams { get; set; }

        public TasksProgress OneDrives { get; set; }
    }
}
