/*
 * Policy options that add only a process-type choice to the shared base settings, exported to
 * TypeScript.
 */
using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Policies
{
    [TypeScript]
    public class OrphanedGroupsAndTeamsPolicyOptions : PolicyOptions
    {
        public OrphanedGroupsAndTeamsPolicyProcessTypeEnum ProcessType { get; set; }
    }
}
