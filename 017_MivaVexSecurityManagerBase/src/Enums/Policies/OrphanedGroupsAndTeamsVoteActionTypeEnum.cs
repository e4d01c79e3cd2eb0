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
        Delete
    }
}
