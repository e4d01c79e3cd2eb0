namespace MivaVex.SecurityManager.Base.Enums.Policies
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Values are implicit from 0 to 3, so inserting a member shifts every later value.
    /// </summary>
    [TypeScript]
    public enum OrphanedGroupsAndTeamsVoteActionTypeEnum
    {
        PromoteExistingMember = 0,
        PromoteNewOwner,
        Archive,
        Delete,
        DoesNotMatter = 4,

        // Names other parts use for the members above: each stands for the same value.
        ArchiveResource = Archive,
        DeleteResource = Delete,
        DeleteGroup = Delete,
        KeepInGroup = PromoteExistingMember,
        ConfirmAdmin = PromoteExistingMember,
        ProposeNewOwner = PromoteNewOwner
    }
}
