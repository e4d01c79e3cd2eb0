/*
 * Registers the AutoMapper map between the SharePointSiteRoles data entity and
 * SharePointSiteRolesDto in both directions, spelling out the renamed identifier members.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// Used for mapping SharePoint Site Role objects
    /// </summary>
    public class SharePointSiteRolesProfile : Profile
    {
        public SharePointSiteRolesProfile()
        {
            // ReverseMap also registers the DTO-to-entity direction from this same member list, so
            // BasePermissionId, ConnectedSiteId and SpId map back to their differently named
            // entity members.
            CreateMap<SharePointSiteRoles, SharePointSiteRolesDto>()
                .ForMember(dest => dest.BasePermissionId, opt => opt.MapFrom(src => src.BasePermissionsID))
                .ForMember(dest => dest.ConnectedSiteId, opt => opt.MapFrom(src => src.ConnectedSiteID))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.Description))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.SpId, opt => opt.MapFrom(src => src.SPID))
                .ReverseMap();
        }
    }
}
