using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    /// <summary>
    /// Description text is the display label, so renaming a member does not change what users see.
    /// </summary>
    [TypeScript]
    public enum PolicyTypeEnum
    {
        [Description("Minimum Number of Owners")]
        MinGroupOwners,
        [Description("Maximum Number of Owners")]
        MaxGroupOwners,
        [Description("Guest Users Expiration")]
        ExternalUsersExpiration,
        [Description("Orphaned Resources")]
        OrphanedGroupsAndTeams,
        [Description("Access Review")]
        PermissionsReview
    }
}
