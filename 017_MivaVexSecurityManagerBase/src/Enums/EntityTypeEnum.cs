/*
 * Kinds of entity the application deals with, numbered 0 to 23, with None as the zero default. The
 * long alias block maps alternative spellings and related names onto those numbers.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Enums
{
    [TypeScript]
    public enum EntityTypeEnum
    {
        None = 0,
        User = 1,
        SiteCollection = 2,
        Group = 3,
        Team = 4,
        SharePointObject = 5,
        Notification = 6,
        Channel = 7,
        SitePermissionsReviewDetails = 8,
        PermissionsReviewDetails = 9,
        Subscription = 10,
        Alert = 11,
        Policy = 12,
        Content = 13,
        Tenant = 14,
        Department = 15,
        OrphanedPolicyVotingAction = 16,
        PolicyViolationDetails = 17,
        ProvisioningTemplate = 18,
        ApprovalPolicy = 19,
        Web = 20,
        SharingLink = 21,
        SPGroup = 22,
        Action = 23,

        // Names other parts use for the members above: each stands for the same value.
        Principal = User,
        USER = User,
        PRIVATECHANNELUSER = User,
        /// <summary>
        /// EffectivePermissions maps to User (1), not to a permissions member.
        /// </summary>
        EffectivePermissions = User,
        /// <summary>
        /// All and NotSet both equal None (0), so an all-entities value cannot be told apart from
        /// an unset one.
        /// </summary>
        All = None,
        NotSet = None,
        GROUP = Group,
        UnifiedGroup = Group,
        SecurityGroup = Group,
        Collaboration = Group,
        MsTeam = Team,
        Teams = Team,
        ChannelGroup = Channel,
        TeamsChannel = Channel,
        PRIVATECHANNEL = Channel,
        PrivateChannel = Channel,
        Site = SiteCollection,
        SPSite = SiteCollection,
        SiteCollectionRoot = SiteCollection,
        Workspace = SiteCollection,
        SPObject = SharePointObject,
        SpObject = SharePointObject,
        Object = SharePointObject,
        GenericObject = SharePointObject,
        /// <summary>
        /// PERMISSION maps to SharePointObject (5).
        /// </summary>
        PERMISSION = SharePointObject,
        ApprovalPolicies = ApprovalPolicy,
        /// <summary>
        /// AutomatedWorkflows and SitePolicy map to Policy (12), while ApprovalPolicies maps to
        /// ApprovalPolicy (19).
        /// </summary>
        AutomatedWorkflows = Policy,
        SitePolicy = Policy,
        OrphanTeamGroupActionAdapter = OrphanedPolicyVotingAction,
        PolicyViolationHistory = PolicyViolationDetails,
        Provisioning = ProvisioningTemplate,
        SCHEDULEDREPORT = Subscription,
        /// <summary>
        /// SitePermissionsReview maps to 8, but SitePermissionsReviewTask below maps to
        /// PermissionsReviewDetails, 9.
        /// </summary>
        SitePermissionsReview = SitePermissionsReviewDetails,
        SitePermissionsReviewTask = PermissionsReviewDetails
    }
}
