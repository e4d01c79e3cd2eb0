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
        GroupOwner,

        // Names other parts use for the members above: each stands for the same value.
        Direct = GivenDirectly,
        SpGroup = SharePointGroup,
        SPGroup = SharePointGroup,
        O365Group = Office365Group,
        Team = Office365Group,
        AzureAD = SecurityGroup,
        SharingLinks = SharingLink,
        AnonymousLink = SharingLink,
        SiteCollectionAdministrator = Administrator
    }
}
