/*
 * Builds the AutoMapper configuration that turns a SharePointObjectNode into a
 * UniquePermissionsTreeViewModel for the permissions tree. Each node is tagged as a SharePoint
 * object, its URL is decoded into a one-item audit list, and one condition decides both its
 * transparency and its audit level.
 */
using System.Collections.Generic;
using AutoMapper;
using Microsoft.SharePoint.Client.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    public class PermissionsProfile : Profile
    {
        public PermissionsProfile()
        {
            // A node is transparent with AuditInfoEnum.None when it lacks unique role assignments
            // or is the root web, and otherwise opaque with AuditInfoEnum.Info. For example, a
            // root web with unique assignments gets IsUnique true, yet is transparent and not
            // audited.
            CreateMap<SharePointObjectNode, UniquePermissionsTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.LastModified, opt => opt.MapFrom(src => src.LastUpdated))
                .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments))
                .ForMember(dest => dest.ShouldItemBeTransparent, opt => opt.MapFrom(src => !src.HasUniqueRoleAssignments || src.IsRootWeb))
                .ForMember(dest => dest.AuditItem, opt => opt.MapFrom(src => new List<string> { HttpUtility.UrlKeyValueDecode(src.Url) }))
                .ForMember(dest => dest.AuditInfoType, opt => opt.MapFrom(src => !src.HasUniqueRoleAssignments || src.IsRootWeb ? AuditInfoEnum.None : AuditInfoEnum.Info));

        }
    }
}
