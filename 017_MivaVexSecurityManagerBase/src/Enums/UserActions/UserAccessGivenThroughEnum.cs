namespace MivaVex.SecurityManager.Base.Enums.UserActions
{
    /// <summary>
    /// Not marked for TypeScript generation; None is 0.
    /// </summary>
    public enum UserAccessGivenThroughEnum
    {
        None,
        GivenDirectly,
        SharePointGroup,
        Office365Group,
        SecurityGroup,
        SharingLink,
        SpecificSharingLink,
        Administrator,
        GroupOwner
    }
}
