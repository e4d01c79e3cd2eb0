/*
 * Registers AutoMapper maps that turn repository and data-layer records about principals, orphaned
 * users, groups and sites, access rows and permission entries into grid, tree and transfer view
 * models. All maps are declared in one constructor, so they are registered together when the
 * profile is loaded into an AutoMapper configuration. Each map names only the members that are
 * renamed, computed or made constant, and AutoMapper fills the rest by matching member names. In
 * the access-overview map, PermissionTitle and GivenThrough go through string.Join with ", ", so
 * two values such as Read and Edit become "Read, Edit".
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseGridModels;
using MivaVex.SecurityManager.Base.DTO.Users;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.DataLayer;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// AutoMapper picks up this class as a Profile when it is added to or scanned into a mapper
    /// configuration, and it runs the constructor then.
    /// </summary>
    public class UserProfile : Profile
    {
        /// <summary>
        /// Every CreateMap call only registers a map, so the order of the calls below does not
        /// change any result.
        /// </summary>
        public UserProfile()
        {
            // ManagerId and LoginName are mapped explicitly; any other grid columns come from
            // members with matching names.
            CreateMap<UserDetailsGridData, UserDetailsGridViewModel>()
            .ForMember(opt => opt.ManagerId,
                opt => opt.MapFrom(src => src.ManagerId))
            .ForMember(opt => opt.LoginName,
                opt => opt.MapFrom(src => src.LoginName));

             // The three maps from PrincipalInfo set the same three members, PrincipalId,
             // DisplayName and AccountEnabled, on the three different target view models.
             CreateMap<PrincipalInfo, UserBasicViewModel>()
            .ForMember(opt => opt.PrincipalId,
                opt => opt.MapFrom(src => src.PrincipalID))
            .ForMember(opt => opt.DisplayName,
                opt => opt.MapFrom(src => src.DisplayName))
            .ForMember(opt => opt.AccountEnabled,
                opt => opt.MapFrom(src => src.AccountEnabled));

            // Base model account without security principal and other stuff
            CreateMap<PrincipalInfo, BaseUserViewModel>()
           .ForMember(opt => opt.PrincipalId,
               opt => opt.MapFrom(src => src.PrincipalID))
           .ForMember(opt => opt.DisplayName,
               opt => opt.MapFrom(src => src.DisplayName))
           .ForMember(opt => opt.AccountEnabled,
               opt => opt.MapFrom(src => src.AccountEnabled));

            // Base model account without security principal and other stuff
            CreateMap<PrincipalInfo, PermissionsReviewerUserViewModel>()
           .ForMember(opt => opt.PrincipalId,
               opt => opt.MapFrom(src => src.PrincipalID))
           .ForMember(opt => opt.DisplayName,
               opt => opt.MapFrom(src => src.DisplayName))
           .ForMember(opt => opt.AccountEnabled,
               opt => opt.MapFrom(src => src.AccountEnabled));

            // Mapping from dto (from db) to viewmodel (to web)
            CreateMap<Principal, UserDto>()
            .ForMember(opt => opt.Id,
                opt => opt.MapFrom(src => src.PrincipalID))
            .ForMember(opt => opt.TenantId,
                opt => opt.MapFrom(src => src.TenantID))
            .ForMember(opt => opt.DisplayName,
                opt => opt.MapFrom(src => src.DisplayName))
            .ForMember(opt => opt.ObjectId,
                act => act.MapFrom(src => src.Id));

            // Status is chosen from IsDeleted: true gives the "deleted from Azure AD" text and
            // false gives the "disabled in Azure AD" text. LoginName is used twice, as UserOrGroup
            // and as the only entry of a new one-item Permissions list.
            CreateMap<OrphanedUserData, OrphanedUsersGridViewModel>()
           .ForMember(opt => opt.SiteCollectionID,
               opt => opt.MapFrom(src => src.SiteCollectionID))
           .ForMember(opt => opt.SiteCollection,
               opt => opt.MapFrom(src => src.SiteCollection))
           .ForMember(opt => opt.SiteCollectionUrl,
               opt => opt.MapFrom(src => src.SiteCollectionUrl))
           .ForMember(opt => opt.PrincipalId,
               opt => opt.MapFrom(src => src.PrincipalId))
           .ForMember(opt => opt.UserOrGroup,
               opt => opt.MapFrom(src => src.LoginName))
           .ForMember(opt => opt.Status,
               opt => opt.MapFrom(src => src.IsDeleted ? "User has been deleted from Azure AD" : "User has been disabled in Azure AD"))
           .ForMember(opt => opt.DisplayName,
               opt => opt.MapFrom(src => src.DisplayName))
           .ForMember(opt => opt.ExternalUser,
               opt => opt.MapFrom(src => src.ExternalUser))
           .ForMember(opt => opt.AccountEnabled,
               opt => opt.MapFrom(src => src.AccountEnabled))
           .ForMember(opt => opt.Department,
               opt => opt.MapFrom(src => src.Department))
           .ForMember(opt => opt.ManagerId,
               opt => opt.MapFrom(src => src.ManagerId))
           .ForMember(opt => opt.Manager,
               opt => opt.MapFrom(src => src.Manager))
           .ForMember(opt => opt.Permissions,
               opt => opt.MapFrom(src => new List<string>() { src.LoginName }));

            // PrincipalID is nullable and is read through .Value, so a row with no principal ID
            // makes the map throw InvalidOperationException. PrincipalType is always set to Group,
            // whatever the source row holds.
            CreateMap<OrphanedGroupData, UserBasicViewModel>()
           .ForMember(opt => opt.PrincipalId,
               opt => opt.MapFrom(src => src.PrincipalID.Value))
           .ForMember(opt => opt.DisplayName,
               opt => opt.MapFrom(src => src.PrincipalDisplayName))
           .ForMember(opt => opt.PrincipalType,
               opt => opt.MapFrom(src => PrincipalTypeEnum.Group));

            // Same shape as the orphaned-group map, including the .Value read of PrincipalID, but
            // here PrincipalType is copied from the source row instead of being fixed.
            CreateMap<OrphanedSiteData, UserBasicViewModel>()
          .ForMember(opt => opt.PrincipalId,
              opt => opt.MapFrom(src => src.PrincipalID.Value))
          .ForMember(opt => opt.DisplayName,
              opt => opt.MapFrom(src => src.PrincipalDisplayName))
          .ForMember(opt => opt.PrincipalType,
              opt => opt.MapFrom(src => src.PrincipalType));

            // Mapping from table outcome
            CreateMap<UserAccessInfo, UserAccessOverviewGridViewModel>()
            .ForMember(opt => opt.DisplayName,
                opt => opt.MapFrom(src => src.DisplayName))
            .ForMember(opt => opt.Id,
                opt => opt.MapFrom(src => src.PrincipalId))
            .ForMember(opt => opt.UserDetails,
                opt => opt.MapFrom(src => src.UserDetails))
            .ForMember(opt => opt.Permission,
                opt => opt.MapFrom(src => string.Join(", ", src.PermissionTitle)))
             .ForMember(opt => opt.GivenThrough,
                opt => opt.MapFrom(src => string.Join(", ", src.GivenThrough)))
            .ForMember(opt => opt.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted));

            // PrincipalTypeID is cast straight to PrincipalTypeEnum with no range check, so an ID
            // with no matching enum member passes through as an undefined enum value. Contacts is
            // built as a two-item list, username first and email second, even when either of them
            // is null. DisplayName comes from PrincipalName, and UserDetails comes from
            // ParentDisplayName.
            CreateMap<SpObjectPermission, UserPermissionsTreeViewModel>()
           .ForMember(opt => opt.PrincipalId,
               opt => opt.MapFrom(src => src.PrincipalID))
           .ForMember(opt => opt.DisplayName,
               opt => opt.MapFrom(src => src.PrincipalName))
           .ForMember(opt => opt.UserDetails,
               opt => opt.MapFrom(src => src.ParentDisplayName))
           .ForMember(opt => opt.UserName,
               opt => opt.MapFrom(src => src.PrincipalUsername))
           .ForMember(opt => opt.PrincipalType,
               opt => opt.MapFrom(src => (PrincipalTypeEnum)src.PrincipalTypeID))
           .ForMember(opt => opt.ExternalUser,
               opt => opt.MapFrom(src => src.ExternalUser))
           .ForMember(opt => opt.AccountEnabled,
               opt => opt.MapFrom(src => src.AccountEnabled))
           .ForMember(opt => opt.IsDeleted,
               opt => opt.MapFrom(src => src.IsDeleted))
           .ForMember(opt => opt.Contacts,
               opt => opt.MapFrom(src => new List<string>() { src.PrincipalUsername, src.PrincipalEmail }));

            // Fills the same tree view model as the SpObjectPermission map, but only four members
            // are set explicitly, with UserDetails taken from Name. Members such as Contacts or
            // IsDeleted are filled only if the source has members with the same names.
            CreateMap<PrincipalWithHierarchyInfo, UserPermissionsTreeViewModel>()
                .ForMember(opt => opt.PrincipalId,
                    opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.DisplayName,
                    opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.UserDetails,
                    opt => opt.MapFrom(src => src.Name))
                .ForMember(opt => opt.PrincipalType,
                    opt => opt.MapFrom(src => src.PrincipalType));
        }
    }
}
