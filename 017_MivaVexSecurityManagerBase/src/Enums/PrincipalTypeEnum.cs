/*
 * Principal kinds with explicit, non-contiguous numbers: 2, 3, 5, 9, 17, 33 and 65 carry display
 * text, Unknown is 0 and the default, and 66 to 74 carry none. The enum has no Flags attribute.
 */
using System.ComponentModel;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum PrincipalTypeEnum
    {
        [Description("User")] User = 2,
        [Description("SharePoint Group")] SharePointGroup = 3,
        [Description("Security Group")] SecurityGroup = 5,
        /// <summary>
        /// Six aliases below share this value and its Microsoft 365 Group display text.
        /// </summary>
        [Description("Microsoft 365 Group")] O365Group = 9,
        [Description("Teams Group")] TeamsGroup = 17,
        [Description("Azure AD Administrator Role")] AdminRoles = 33,
        [Description("Point Service Principal")] PointServicePrincipal = 65,
        /// <summary>
        /// Unknown is declared after the described members but is still 0, the default.
        /// </summary>
        Unknown = 0,
        /// <summary>
        /// AadGroup (66) is separate from AadSecurityGroup below, which equals SecurityGroup (5).
        /// </summary>
        AadGroup = 66,
        DistributionList = 67,
        EveryoneExceptExternalUsers = 68,
        ExternalUser = 69,
        Item = 70,
        List = 71,
        M365GROUPOWNER = 72,
        MULTIPLE = 73,
        /// <summary>
        /// Values 66 to 74 run in sequence and have no Description.
        /// </summary>
        TeamsPrivateChannelMembersGroup = 74,

        // Names other parts use for the members above: each stands for the same value.
        [Description("Security Group")] AadSecurityGroup = SecurityGroup,
        [Description("Security Group")] AzureSecurityGroup = SecurityGroup,
        [Description("Security Group")] CloudSecurityGroup = SecurityGroup,
        [Description("Security Group")] Domain_AzureSecurityGroup = SecurityGroup,
        [Description("Security Group")] Circle = SecurityGroup,
        /// <summary>
        /// Circle and SpecialGroup equal SecurityGroup (5).
        /// </summary>
        [Description("Security Group")] SpecialGroup = SecurityGroup,
        [Description("Microsoft 365 Group")] UnifiedGroup = O365Group,
        [Description("Microsoft 365 Group")] Microsoft365Group = O365Group,
        [Description("Microsoft 365 Group")] MicrosoftGroup = O365Group,
        /// <summary>
        /// Group equals O365Group (9), while GROUP below equals SharePointGroup (3); text matched
        /// without regard to case cannot tell them apart.
        /// </summary>
        [Description("Microsoft 365 Group")] Group = O365Group,
        [Description("Microsoft 365 Group")] ConnectedSecurityGroup = O365Group,
        /// <summary>
        /// AadSecurityGroupWithConnectedSiteType equals O365Group (9), but
        /// AadGroupWithConnectedSite below equals TeamsGroup (17).
        /// </summary>
        [Description("Microsoft 365 Group")] AadSecurityGroupWithConnectedSiteType = O365Group,
        [Description("Teams Group")] AadGroupWithConnectedSite = TeamsGroup,
        [Description("Teams Group")] Team = TeamsGroup,
        [Description("Azure AD Administrator Role")] AdminRole = AdminRoles,
        [Description("Azure AD Administrator Role")] AzureADRole = AdminRoles,
        [Description("Azure AD Administrator Role")] AzureAdRole = AdminRoles,
        /// <summary>
        /// GlobalAdmin equals AdminRoles (33).
        /// </summary>
        [Description("Azure AD Administrator Role")] GlobalAdmin = AdminRoles,
        [Description("Azure AD Administrator Role")] Role = AdminRoles,
        [Description("Azure AD Administrator Role")] RoleDefinition = AdminRoles,
        [Description("SharePoint Group")] GROUP = SharePointGroup,
        [Description("SharePoint Group")] SPGroup = SharePointGroup,
        [Description("SharePoint Group")] SpGroup = SharePointGroup,
        [Description("SharePoint Group")] SPECIAL_GROUP = SharePointGroup,
        /// <summary>
        /// SharingLink and OrgWideSharingLink equal SharePointGroup (3) and show its Description.
        /// </summary>
        [Description("SharePoint Group")] SharingLink = SharePointGroup,
        [Description("SharePoint Group")] OrgWideSharingLink = SharePointGroup,
        [Description("User")] Person = User,
        [Description("User")] USER = User,
        [Description("User")] Users = User,
        [Description("User")] SharePointUser = User,
        [Description("User")] Assigned = User,
        /// <summary>
        /// ServiceAccount equals PointServicePrincipal (65).
        /// </summary>
        [Description("Point Service Principal")] ServiceAccount = PointServicePrincipal
    }

    
}
