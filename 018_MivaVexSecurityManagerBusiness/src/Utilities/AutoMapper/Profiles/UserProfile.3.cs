/*
 * Registers AutoMapper maps that turn repository records for site collection administrators, role
 * members and principals into the user grid view models, permission tree nodes and people-picker
 * DTOs, and turn a people-picker DTO into the DTO used to ensure a principal exists. AutoMapper
 * runs the constructor when the profile is added to a mapper configuration, and every map becomes
 * available at that point. Members without an explicit ForMember are matched by AutoMapper's
 * same-name convention.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.Repository;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class UserProfile : Profile
    {
        public UserProfile()
        {
            // Role text depends on two inputs: a unified-group site with a Primary admin gives
            // "Owner" and a non-unified site with a Primary admin gives "Primary Admin". Any other
            // admin type gives "Site Admin" on either kind of site. EntityType is always set to
            // User, whatever the source holds.
            CreateMap<SiteCollectionAdministratorInfo, UserWithPrivilegedAccessViewModel>()
                .ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
                .ForMember(model => model.Id, rep => rep.MapFrom(src => src.PrincipalID))
                .ForMember(model => model.Role, src => src.MapFrom(x => x.SiteType.IsUnifiedGroup()
                                ? (x.AdminType == AdminTypeEnum.Primary ? "Owner" : "Site Admin")
                                : (x.AdminType == AdminTypeEnum.Primary ? "Primary Admin" : "Site Admin")))
                .ForMember(model => model.PrincipalType, rep => rep.MapFrom(src => src.PrincipalType))
                .ForMember(model => model.EntityType, rep => rep.MapFrom(src => EntityTypeEnum.User))
                .ForMember(model => model.ExternalUser, rep => rep.MapFrom(src => src.ExternalUser))
                .ForMember(model => model.AccountEnabled, rep => rep.MapFrom(src => src.AccountEnabled));
            // Only DisplayName and Id are mapped explicitly, and Id is taken from PrincipalID
            // because the names differ. Role and the other view model members are filled only if
            // the source has members with matching names.
            CreateMap<PrincipalInRoleInfo, UserWithPrivilegedAccessViewModel>()
               .ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
               .ForMember(model => model.Id, rep => rep.MapFrom(src => src.PrincipalID));
			// Role and RoleDescription both receive the description text of AdminType, so the two
			// always match for administrators. IsExtendedPermissionsAllowed is forced to true, and
			// AllKeywords is a new two-item list holding Name then Email.
			CreateMap<SiteCollectionAdministratorInfo, UserPermissionsTreeViewModel>()
				.ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
				.ForMember(model => model.Id, rep => rep.MapFrom(src => src.PrincipalID))
				.ForMember(model => model.Role, src => src.MapFrom(x => x.AdminType.GetDescription()))
				.ForMember(model => model.RoleDescription, src => src.MapFrom(x => x.AdminType.GetDescription()))
				.ForMember(model => model.Name, rep => rep.MapFrom(src => src.Name))
				.ForMember(model => model.ExternalUser, rep => rep.MapFrom(src => src.ExternalUser))
				.ForMember(model => model.AccountEnabled, rep => rep.MapFrom(src => src.AccountEnabled))
				.ForMember(model => model.IsDeleted, rep => rep.MapFrom(src => src.IsDeleted))
				.ForMember(model => model.IsExtendedPermissionsAllowed, rep => rep.MapFrom(src => true))
				.ForMember(model => model.AllKeywords, rep => rep.MapFrom(src => new List<string> { src.Name, src.Email }));
			// The principal's Role value is copied unchanged into both Role and RoleDescription.
			// ParentId comes from ParentID, which gives tree nodes their link to a parent node.
			CreateMap<PrincipalInfo, UserPermissionsTreeViewModel>()
				.ForMember(model => model.Id, rep => rep.MapFrom(src => src.Id))
				.ForMember(model => model.Name, rep => rep.MapFrom(src => src.Name))
				.ForMember(model => model.Role, src => src.MapFrom(pi => pi.Role))
				.ForMember(model => model.RoleDescription, src => src.MapFrom(pi => pi.Role))
				.ForMember(model => model.IsExtendedPermissionsAllowed, rep => rep.MapFrom(src => true))
				.ForMember(model => model.ExternalUser, rep => rep.MapFrom(src => src.ExternalUser))
				.ForMember(model => model.AccountEnabled, rep => rep.MapFrom(src => src.AccountEnabled))
				.ForMember(model => model.IsDeleted, rep => rep.MapFrom(src => src.IsDeleted))
				.ForMember(model => model.AllKeywords, rep => rep.MapFrom(src => new List<string> { src.Name, src.Email }))
				.ForMember(model => model.ParentId, rep => rep.MapFrom(src => src.ParentID));
			// Only the flags, keywords and parent link are mapped explicitly here. Id, Name, Role
			// and the other tree members depend on same-name matching with the hierarchy record.
			CreateMap<PrincipalWithHierarchyInfo, UserPermissionsTreeViewModel>()
				.ForMember(model => model.ExternalUser, rep => rep.MapFrom(src => src.ExternalUser))
				.ForMember(model => model.AccountEnabled, rep => rep.MapFrom(src => src.AccountEnabled))
				.ForMember(model => model.IsDeleted, rep => rep.MapFrom(src => src.IsDeleted))
				.ForMember(model => model.AllKeywords, rep => rep.MapFrom(src => new List<string> { src.Name, src.Email }))
				.ForMember(model => model.ParentId, rep => rep.MapFrom(src => src.ParentID))
				.ForMember(model => model.ParentId, rep => rep.MapFrom(src => src.ParentID));
            // Each people-picker field is copied across directly, including SecurityGroupType and
            // the account state flags.
            CreateMap<PrincipalInfo, SecurityManager.Base.DTO.Principal.PeoplePickerPrincipalDTO>()
                .ForMember(model => model.Id, rep => rep.MapFrom(src => src.Id))
                .ForMember(model => model.Name, rep => rep.MapFrom(src => src.Name))
                .ForMember(model => model.Email, rep => rep.MapFrom(src => src.Email))
                .ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
                .ForMember(model => model.PrincipalType, rep => rep.MapFrom(src => src.PrincipalType))
				.ForMember(model => model.ExternalUser, rep => rep.MapFrom(src => src.ExternalUser))
				.ForMember(model => model.SecurityGroupType, rep => rep.MapFrom(src => src.SecurityGroupType))
				.ForMember(model => model.AccountEnabled, rep => rep.MapFrom(src => src.AccountEnabled));
			// ADObjectId is set only for users. For example, a DTO with PrincipalType User and Id
			// "abc" gives ADObjectId "abc", while a group gives null. DisplayId and the other
			// fields are copied as they are.
			CreateMap<SecurityManager.Base.DTO.Principal.PeoplePickerPrincipalDTO, EnsurePrincipalTableTypeDTO>()
				.ForMember(model => model.ADObjectId, rep => rep.MapFrom(src => src.PrincipalType == PrincipalTypeEnum.User ? src.Id : null))
				.ForMember(model => model.DisplayId, rep => rep.MapFrom(src => src.DisplayId))
				.ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
				.ForMember(model => model.PrincipalType, rep => rep.MapFrom(src => src.PrincipalType))
				.ForMember(model => model.Email, rep => rep.MapFrom(src => src.Email))
				.ForMember(model => model.IsExternalUser, rep => rep.MapFrom(src => src.IsExternalUser));
            // Keeps only identity fields for a basic user row, and Id is taken from PrincipalID
            // because the member names differ.
            CreateMap<SiteCollectionAdministratorInfo, UserBasicViewModel>()
                .ForMember(model => model.Id, rep => rep.MapFrom(src => src.PrincipalID))
                .ForMember(model => model.DisplayName, rep => rep.MapFrom(src => src.DisplayName))
                .ForMember(model => model.PrincipalType, rep => rep.MapFrom(src => src.PrincipalType));
        }
    }
}
