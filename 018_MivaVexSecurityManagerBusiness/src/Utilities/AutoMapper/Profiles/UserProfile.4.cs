/*
 * Registers AutoMapper maps that turn principal records into user view models, tree nodes, preview
 * rows, group rows and people-picker entries. Almost every map copies DisplayName into the
 * target's label field (Name, Title or DisplayName) and PrincipalID into its id field. Several
 * maps set the target's type field to the constant EntityTypeEnum.User instead of reading it from
 * the source. Target members that no map configures are filled only by AutoMapper's same-name
 * matching. The maps share no state, and each source and target pair is registered once here.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.ManageAccess;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Base.Enums;
using System;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public partial class UserProfile : Profile
    {
        /// <summary>
        /// Only map definitions are registered here; nothing is converted until a mapper whose
        /// configuration includes this profile is called with one of these source types.
        /// </summary>
        public UserProfile()
        {
            // Name is taken from the display name, so a row built from this map shows the user as
            // its label; EntityID is not configured here and comes only from
            // same-name matching.
            CreateMap<PrincipalInRoleInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(opt => opt.Name, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.TreeType, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.ExternalUser, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // RoleName is always the literal "Full Control" for a site principal, whatever the
            // source holds. EntityID is set from PrincipalID here, unlike in the role map above.
            CreateMap<PrincipalOnSiteInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(opt => opt.Name, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.EntityID, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.RoleName, x => x.MapFrom(src => "Full Control"))
                .ForMember(opt => opt.TreeType, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.ExternalUser, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // Same as the site map but without RoleName, so a row from a hierarchy record gets
            // RoleName only through same-name matching.
            CreateMap<PrincipalWithHierarchyInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(opt => opt.Name, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.EntityID, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.TreeType, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.ExternalUser, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // Builds a user tree node and carries LastLoggedIn through; TreeType and Type are not
            // configured here, so they come only from same-name matching.
            CreateMap<PrincipalInfo, PointUsersTreeViewModel>()
               .ForMember(opt => opt.Name, x => x.MapFrom(src => src.DisplayName))
               .ForMember(opt => opt.EntityID, x => x.MapFrom(src => src.PrincipalID))
               .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled))
               .ForMember(opt => opt.ExternalUser, x => x.MapFrom(src => src.ExternalUser))
               .ForMember(opt => opt.LastLoggedIn, x => x.MapFrom(src => src.LastLoggedIn));

            // Names cross over here: the source Name goes to Login and the source DisplayName goes
            // to Name, so the picker shows the display name. ID comes from SharePointID, and
            // IsSecurityGroup is always false.
            CreateMap<SiteAdminsDTO, PeoplePickerPrincipalDTO>()
                .ForMember(opt => opt.ID, x => x.MapFrom(src => src.SharePointID))
                .ForMember(opt => opt.Login, x => x.MapFrom(src => src.Name))
                .ForMember(opt => opt.Email, x => x.MapFrom(src => src.Email))
                .ForMember(opt => opt.Name, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.IsSecurityGroup, x => x.MapFrom(src => false))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));
            
            // This preview map writes the external flag to IsExternal. The next map writes the
            // same source value to a member named ExternalUser, so a change to either target type
            // must follow its own member name.
            CreateMap<PrincipalInfo, PermissionsReviewPreviewViewModel>()
                .ForMember(opt => opt.Id, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.Title, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.Email, x => x.MapFrom(src => src.Email))
                .ForMember(opt => opt.IsExternal, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.IsDeleted, x => x.MapFrom(src => src.IsDeleted))
                .ForMember(opt => opt.EntityTypeEnum, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // Apart from the external flag's target name, this matches the review preview map
            // above, member for member.
            CreateMap<PrincipalInfo, InactiveContentTargetingPreviewViewModel>()
                .ForMember(opt => opt.Id, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.Title, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.Email, x => x.MapFrom(src => src.Email))
                .ForMember(opt => opt.ExternalUser, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.Type, x => x.MapFrom(src => src.PrincipalType))
                .ForMember(opt => opt.IsDeleted, x => x.MapFrom(src => src.IsDeleted))
                .ForMember(opt => opt.EntityTypeEnum, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // Only AccountEnabled and DisplayName are configured; every other UserBasicViewModel
            // member relies on same-name matching.
            CreateMap<PrincipalWithHierarchyInfo, UserBasicViewModel>()
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled))
                .ForMember(opt => opt.DisplayName, x => x.MapFrom(src => src.DisplayName));

            // Besides Id and Title, this map sets IsExternal, EntityTypeEnum and AccountEnabled.
            CreateMap<PrincipalWithHierarchyInfo, SharePointGroupsViewModel>()
                .ForMember(opt => opt.Id, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.Title, x => x.MapFrom(src => src.DisplayName))
                .ForMember(opt => opt.IsExternal, x => x.MapFrom(src => src.ExternalUser))
                .ForMember(opt => opt.EntityTypeEnum, x => x.MapFrom(src => EntityTypeEnum.User))
                .ForMember(opt => opt.AccountEnabled, x => x.MapFrom(src => src.AccountEnabled));

            // Only Id and Title are configured for a plain PrincipalInfo. Its IsExternal,
            // EntityTypeEnum and AccountEnabled are filled only through same-name matching, unlike
            // rows built from PrincipalWithHierarchyInfo by the map above.
            CreateMap<PrincipalInfo, SharePointGroupsViewModel>()
                .ForMember(opt => opt.Id, x => x.MapFrom(src => src.PrincipalID))
                .ForMember(opt => opt.Title, x => x.MapFrom(src => src.DisplayName));
        }
    }
}
