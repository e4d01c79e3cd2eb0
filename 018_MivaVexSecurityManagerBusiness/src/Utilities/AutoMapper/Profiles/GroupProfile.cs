/*
 * Declares AutoMapper maps that turn data-layer principal rows into group info objects and
 * permission records into group tree-view rows; members not configured here are matched by name
 * under AutoMapper's default conventions.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class GroupProfile : Profile
    {
        public GroupProfile()
        {
            // Source members ending in ID fill the matching Id-suffixed destination members, and
            // LoginName is filled from Name.
            CreateMap<DataLayer.Principal, GroupInfo>()
                .ForMember(dest => dest.PrincipalId, opt => { opt.MapFrom(src => src.PrincipalID); })
                .ForMember(dest => dest.SiteId, opt => { opt.MapFrom(src => src.SiteID); })
                .ForMember(dest => dest.GroupSharingLinkKindId, opt => { opt.MapFrom(src => src.GroupSharingLinkKindID); })
                .ForMember(dest => dest.LoginName, opt => { opt.MapFrom(src => src.Name); });

            // EntityType is set to Group for every permission record mapped here, PrincipalTypeID
            // is cast to PrincipalTypeEnum, and Access carries the Title.
            CreateMap<Base.RepositoryDataTypes.SpObjectPermission, SharePointGroupsViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => { opt.MapFrom(src => src.PrincipalID); })
                .ForMember(dest => dest.Name, opt => { opt.MapFrom(src => src.PrincipalName); })
                .ForMember(dest => dest.IsExternalUser, opt => { opt.MapFrom(src => src.ExternalUser); })
                .ForMember(dest => dest.EntityType, opt => { opt.MapFrom(src => Base.Enums.EntityTypeEnum.Group); })
                .ForMember(dest => dest.PrincipalType, opt => { opt.MapFrom(src => (Base.Enums.PrincipalTypeEnum)src.PrincipalTypeID); })
                .ForMember(dest => dest.Access, opt => { opt.MapFrom(src => src.Title); });
        }
    }
}
