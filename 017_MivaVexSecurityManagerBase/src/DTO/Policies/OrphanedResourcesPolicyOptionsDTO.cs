using MivaVex.SecurityManager.Base.Enums.Policies;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO.Policies
{
    /// <summary>
    /// OrphanedGroupsAndTeamsPolicyOptions as the settings page edits them.
    /// </summary>
    [TypeScript]
    public class OrphanedResourcesPolicyOptionsDTO : PolicyOptionsDTO
    {
        public OrphanedGroupsAndTeamsPolicyProcessTypeEnum ProcessType { get; set; }
    }
}
