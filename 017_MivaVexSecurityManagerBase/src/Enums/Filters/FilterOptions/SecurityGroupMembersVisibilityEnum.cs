namespace MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions
{
    using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

    /// <summary>
    /// Value of the security group members visibility filter; 1 shows the members of security
    /// groups, the default the permissions matrix sets.
    /// </summary>
    [TypeScript]
    public enum SecurityGroupMembersVisibilityEnum
    {
        ShowMembers = 1
    }
}
