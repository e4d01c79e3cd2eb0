/*
 * Registers AutoMapper maps that turn data-layer and repository records about principals (users,
 * groups, site admins, orphaned entries) into grid, tree, people-picker, preview and
 * privileged-access view models, plus a few DTO conversions. All maps are declared in the
 * constructor and take effect when the profile is added to a mapper configuration. Any member not
 * named in a ForMember call is filled by AutoMapper's name matching. Many sources share the same
 * renames: PrincipalID becomes DatabaseId, DisplayName becomes Name, AccountEnabled becomes
 * SignInEnabled and ExternalUser becomes IsExternalUser. PeoplePickerPrincipalDTO is both a target
 * and a source, so a PrincipalInfo can reach EnsurePrincipalTableTypeDTO in two mapping steps.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.DashboardCounters;
using MivaVex.SecurityManager.Base.DTO.DashboardReports;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.ApplyInactiveContentTargeting;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.BreakRoleInheritance;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.CopyGroupMembership;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.CopyPermissions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.RemoveRoleInheritance;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.ManageAccess.RenameGroup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.DataLayer;
using System.Linq;
using DashboardTaskIdsDTO = MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.DashboardTaskIdsDTO;


namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// The AutoMapper map profile class for User
    /// </summary>
    public partial class UserProfile : Profile
    {
        /// <summary>
        /// The constructor for the user mapping profile
        /// </summary>
        public UserProfile()
        {
            // DatabaseId is taken from ManagerId, not from a principal id, and Username from
            // LoginName. ReverseMap also registers the view-model-to-data direction, so both
            // directions must change together if these members change.
            CreateMap<UserDetailsGridData, UserDetailsGridViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ManagerId))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.LoginName))
                .ReverseMap();

            // Both directions rely only on name matching, so renaming a member on either type
            // silently drops that value.
            CreateMap<UserBasicData, UserBasicViewModel>().ReverseMap();

            // Only three members are renamed. Everything else on UserBasicViewModel comes from
            // same-named PrincipalInfo members. The two maps below repeat the same three rules for
            // other view models.
            CreateMap<PrincipalInfo, UserBasicViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Same renames as the UserBasicViewModel map, applied to the base user view model.
            CreateMap<PrincipalInfo, BaseUserViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Same three renames again, so a PermissionsReviewerUserViewModel gets its id, name
            // and sign-in flag exactly as a UserBasicViewModel does.
            CreateMap<PrincipalInfo, PermissionsReviewerUserViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));


            // IncludeBase reuses the PrincipalInfo rules (DatabaseId, Name and SignInEnabled), so
            // a SiteCollectionAdministratorInfo is mapped as its PrincipalInfo base is.
            CreateMap<SiteCollectionAdministratorInfo, UserBasicViewModel>()
                .IncludeBase<PrincipalInfo, UserBasicViewModel>();

            // Inherits the PrincipalInfo-to-UserBasicViewModel rules in the same way.
            CreateMap<PrincipalOnSiteInfo, UserBasicViewModel>()
                .IncludeBase<PrincipalInfo, UserBasicViewModel>();

            // The identifiers cross over: the numeric PrincipalID becomes Id, and the source's Id
            // becomes Guid. TenantID is renamed to TenantId.
            CreateMap<Principal, UserDto>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.TenantId, opt => opt.MapFrom(src => src.TenantID))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Guid, opt => opt.MapFrom(src => src.Id));

            // Each row is keyed by site collection: DatabaseId and Name come from the site
            // collection, and the user's own id goes to PrincipalId. Status is a fixed sentence
            // chosen by IsDeleted. For example, IsDeleted true gives the "deleted" message and
            // false gives the "disabled" message. AuditItem is the Text of each audit item, kept
            // in source order.
            CreateMap<OrphanedUserData, OrphanedUsersGridViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.SiteCollectionID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteCollection))
                .ForMember(dest => dest.SiteCollectionUrl, opt => opt.MapFrom(src => src.SiteCollectionUrl))
                .ForMember(dest => dest.PrincipalId, opt => opt.MapFrom(src => src.PrincipalId))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.LoginName))
                .ForMember(dest => dest.Status, opt => opt.MapFrom(src => src.IsDeleted ? "User has been deleted from Azure AD" : "User has been disabled in Azure AD"))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.Department, opt => opt.MapFrom(src => src.Department))
                .ForMember(dest => dest.ManagerId, opt => opt.MapFrom(src => src.ManagerId))
                .ForMember(dest => dest.Manager, opt => opt.MapFrom(src => src.Manager))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => src.AuditItems.Select(x => x.Text).ToList()));

            // PrincipalID is nullable here and is unwrapped with .Value. PrincipalType is not read
            // from the source; every orphaned group is marked SecurityGroup.
            CreateMap<OrphanedGroupData, UserBasicViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID.Value))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.PrincipalDisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => PrincipalTypeEnum.SecurityGroup));

            // Unlike the orphaned-group map above, the principal type is copied from the source
            // rather than fixed.
            CreateMap<OrphanedSiteData, UserBasicViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID.Value))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.PrincipalDisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType));

            // The collections are flattened into comma-separated text for the grid. For example,
            // PermissionTitle ["Read", "Edit"] becomes "Read, Edit", and an empty collection
            // becomes an empty string.
            CreateMap<UserAccessInfo, UserAccessOverviewGridViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalId))
                .ForMember(dest => dest.Permissions, opt => opt.MapFrom(src => string.Join(", ", src.PermissionTitle)))
                .ForMember(dest => dest.GivenThrough, opt => opt.MapFrom(src => string.Join(", ", src.GivenThrough)))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted));

            // PrincipalTypeID is a number cast straight to PrincipalTypeEnum with no range check,
            // so a value with no matching enum member passes through as that raw number.
            // GivenThrough shows the parent's display name, and AuditItem keeps only each audit
            // item's Text.
            CreateMap<SpObjectPermission, UserPermissionsTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.PrincipalName))
                .ForMember(dest => dest.GivenThrough, opt => opt.MapFrom(src => src.ParentDisplayName))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.PrincipalUsername))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => (PrincipalTypeEnum)src.PrincipalTypeID))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => src.AuditItems.Select(x => x.Text).ToList()));

            // Name and Username cross over: Name takes DisplayName and Username takes the source's
            // Name. ParentID feeds both ParentNodeId and PrincipalParentId, so the tree node and
            // the principal parent always carry the same value.
            CreateMap<PrincipalWithHierarchyInfo, UserPermissionsTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.ParentNodeId, opt => opt.MapFrom(src => src.ParentID))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => src.AuditItems.Select(x => x.Text).ToList()))
                .ForMember(dest => dest.PrincipalParentId, opt => opt.MapFrom(src => src.ParentID));

            // PermissionRoles depends on the site type and admin type. On a site where
            // SiteType.IsUnifiedGroup() is true, a Primary admin shows "Owner"; on any other site
            // a Primary admin shows "Primary Admin"; a non-Primary admin shows "Site Admin" in
            // both cases. GivenThrough is fixed text and IsAdmin is always true.
            CreateMap<SiteCollectionAdministratorInfo, UserPermissionsTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PermissionRoles, opt => opt.MapFrom(src => src.SiteType.IsUnifiedGroup() ? (src.AdminType == AdminTypeEnum.Primary ? "Owner" : "Site Admin") : (src.AdminType == AdminTypeEnum.Primary ? "Primary Admin" : "Site Admin")))
                .ForMember(dest => dest.GivenThrough, opt => opt.MapFrom(src => "Site or Team Admin Permissions"))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.IsAdmin, opt => opt.MapFrom(src => true))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => src.AuditItems.Select(x => x.Text).ToList()));

            // DisplayId is taken from the principal's Name and GroupType from SecurityGroupType.
            // Id is copied unchanged, and the EnsurePrincipalTableTypeDTO map below treats it as a
            // SharePoint group guid.
            CreateMap<PrincipalInfo, PeoplePickerPrincipalDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.Id))
                .ForMember(dest => dest.DisplayId, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.GroupType, opt => opt.MapFrom(src => src.SecurityGroupType))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // PrincipalSPGuid gets the picker Id only for security groups and is null for every
            // other principal type. The (string)null cast gives both branches of the conditional
            // the same type. PrincipalTypeID takes the enum value, and Name takes DisplayId.
            CreateMap<PeoplePickerPrincipalDTO, EnsurePrincipalTableTypeDTO>()
                .ForMember(dest => dest.PrincipalSPGuid, opt => opt.MapFrom(src => src.PrincipalType == PrincipalTypeEnum.SecurityGroup ? src.Id : (string)null))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayId))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PrincipalTypeID, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.ExternalUser, opt => opt.MapFrom(src => src.IsExternalUser));

            // ConstructUsing builds the TeamChannelUser through its constructor, passing
            // PrincipalID. AutoMapper then fills the remaining members by name matching.
            CreateMap<PrincipalWithHierarchyInfo, TeamChannelUser>()
                .ConstructUsing(src => new TeamChannelUser(src.PrincipalID))
                ;

            // Sets DatabaseId, Name and PrincipalType explicitly from the administrator record,
            // for the same source and destination pair configured through IncludeBase above.
            CreateMap<SiteCollectionAdministratorInfo, UserBasicViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType));

            // No member rules, so every value comes from same-named members. Any extra member on
            // PrincipalInfoWithPointRole without a match in PrincipalInfo keeps its default value.
            CreateMap<PrincipalInfo, PrincipalInfoWithPointRole>();

            // Role uses the same three-way rule as PermissionRoles in the tree map: "Owner",
            // "Primary Admin" or "Site Admin". EntityType is always User, even though
            // PrincipalType is copied from the source.
            CreateMap<SiteCollectionAdministratorInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Role, opt => opt.MapFrom(src => src.SiteType.IsUnifiedGroup() ? (src.AdminType == AdminTypeEnum.Primary ? "Owner" : "Site Admin") : (src.AdminType == AdminTypeEnum.Primary ? "Primary Admin" : "Site Admin")))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Role is the source's RoleName as given. EntityType is always set to User.
            CreateMap<PrincipalInRoleInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Role, opt => opt.MapFrom(src => src.RoleName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Every principal found on a site through this map is shown with the fixed role "Full
            // Control", whatever its actual permissions. EntityType is always User.
            CreateMap<PrincipalOnSiteInfo, UserWithPrivilegedAccessViewModel>()
                 .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                 .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                 .ForMember(dest => dest.Role, opt => opt.MapFrom(src => "Full Control"))
                 .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                 .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                 .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                 .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // No Role rule is configured, so Role is filled only if PrincipalWithHierarchyInfo has
            // a member that matches by name.
            CreateMap<PrincipalWithHierarchyInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // LastLoginToPoint is taken from LastLoggedIn. The other renames follow the shared
            // PrincipalInfo pattern.
            CreateMap<PrincipalInfo, PointUsersTreeViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.LastLoginToPoint, opt => opt.MapFrom(src => src.LastLoggedIn));

            // Id comes from SharePointID and DisplayId from Name. IsExternalUser is always false
            // for site admins mapped this way, whatever the source holds.
            CreateMap<SiteAdminsDTO, PeoplePickerPrincipalDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SharePointID))
                .ForMember(dest => dest.DisplayId, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // EntityType is always User, and Email, PrincipalType and IsDeleted are copied one to
            // one.
            CreateMap<PrincipalInfo, PermissionsReviewPreviewViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Member for member the same rules as the permissions-review preview map above,
            // applied to the inactive-content-targeting preview model.
            CreateMap<PrincipalInfo, InactiveContentTargetingPreviewViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Three members are renamed; DatabaseId is set from PrincipalID, as in the other
            // PrincipalInfo-based maps, and the other members rely on name matching.
            CreateMap<PrincipalWithHierarchyInfo, UserBasicViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));

            // EntityType is always User, including for group principals, so the SharePoint group
            // view tags every entry the same way.
            CreateMap<PrincipalWithHierarchyInfo, SharePointGroupsViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Same rules as the PrincipalWithHierarchyInfo map above, so both sources produce
            // matching SharePointGroupsViewModel rows.
            CreateMap<PrincipalInfo, SharePointGroupsViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.User))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Every user mapped here is given the Member role type, never an owner role. Username
            // comes from Name, and AuditItem keeps only each audit item's Text, in order.
            CreateMap<UserInfo, PermissionsReviewGroupMembershipViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.Username, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.RoleType, opt => opt.MapFrom(src => UnifiedGroupMemberTypeEnum.Member))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => src.AuditItems.Select(x => x.Text).ToList()));

            // Pure name matching, with no renamed or computed members.
            CreateMap<PrincipalInfo, AlertPrincipalInfo>();
        }
    }
}
