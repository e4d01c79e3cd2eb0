/*
 * Registers AutoMapper maps that turn SharePoint object nodes, site records and site collection
 * administrator records into user-access, access-report, site-content, groups, hierarchy and
 * export view models. The constructor first adds the hierarchy-tree maps through a private helper
 * and then adds the remaining maps in the same profile. Most maps put the source ID into
 * DatabaseId, route the type-id fields into the view model's type members, and set EntityType to
 * the constant SharePointObject. IsUnique follows three rules depending on the target: a plain
 * copy of HasUniqueRoleAssignments, that value OR IsRootWeb, or that value AND NOT IsRootWeb.
 * Destination members without an explicit rule are left to AutoMapper's same-name matching.
 */
using AutoMapper;


using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;


using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Utilities.Extensions;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.UserAccessTreeViewModels;
using MivaVex.SecurityManager.DataLayer;
using MivaVex.SecurityManager.Business.Models.TreeViewModels.HierarchyTreeViewModels;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// Every map is registered in the constructor, so the maps take effect only when this profile
    /// is added to a mapper configuration.
    /// </summary>
    public class SharePointObjectProfile : Profile
    {

        public SharePointObjectProfile()
        {
            // The hierarchy maps share no source and destination pair with the maps below, so
            // running them first does not change any map registered later.
            hierarchyTreeReports();

            // The source ID fills both DatabaseId and SharePointObjectId, and Name fills
            // SharePointObjectName. IsUnique is a straight copy, so a root web without unique role
            // assignments maps to false here.
            CreateMap<SharePointObjectNode, UserAccessSharePointObjectViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.SiteCollectionId, opt => opt.MapFrom(src => src.SiteID))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
                .ForMember(dest => dest.SharePointObjectId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.SharePointObjectName, opt => opt.MapFrom(src => src.Name));

            // Uses the same rules as the user-access map above but leaves out the
            // SharePointObjectId and SharePointObjectName members.
            CreateMap<SharePointObjectNode, AccessReportSharePointObjectViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.SiteCollectionId, opt => opt.MapFrom(src => src.SiteID))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject));


            // A site record always maps as a Web. Its SharePointObjectID becomes both object ids,
            // while its own DatabaseId becomes SiteCollectionId. The id fields therefore swap
            // roles compared with the node maps.
            CreateMap<SiteInfoBase, UserAccessSharePointObjectViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.SharePointObjectID.Value))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
                .ForMember(dest => dest.SiteCollectionId, opt => opt.MapFrom(src => src.DatabaseId))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => SharePointObjectTypeEnum.Web))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
                .ForMember(dest => dest.SharePointObjectId, opt => opt.MapFrom(src => src.SharePointObjectID.Value))
                .ForMember(dest => dest.SharePointObjectName, opt => opt.MapFrom(src => src.SiteName));

            // Mirrors the site-to-user-access map for access reports, without the
            // SharePointObjectId and SharePointObjectName members.
            CreateMap<SiteInfoBase, AccessReportSharePointObjectViewModel>()
             .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src =>
               src.SharePointObjectID.Value
             ))
             .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.SiteName))
             .ForMember(dest => dest.SiteCollectionId, opt => opt.MapFrom(src => src.DatabaseId))
             .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => SharePointObjectTypeEnum.Web))
             .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject));

            // The export maps have no member rules, so each export field is filled only where the
            // view model has a member of the same name.
            CreateMap<UserAccessSharePointObjectViewModel, UserAccessExportViewModel>();
            CreateMap<UserAccessSharePointObjectViewModel, GroupAccessExportViewModel>();
            CreateMap<AccessReportSharePointObjectViewModel, GroupAccessExportViewModel>();


            // IsUnique uses OR here. For example, HasUniqueRoleAssignments false with IsRootWeb
            // true gives IsUnique true, so a root web always counts as unique in these tree nodes.
            CreateMap<SpObjectNodeExtended, BaseSpObjectTreeNode>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments || src.IsRootWeb))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject));

            // Has the same member rules as the BaseSpObjectTreeNode map above, applied to the
            // site-content view model.
            CreateMap<SpObjectNodeExtended, SiteContentTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments || src.IsRootWeb))
                .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
                .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject));

            // Besides the OR rule for IsUnique, this map adds LastModified from LastUpdated,
            // because name matching cannot pair those two differently named members.
            CreateMap<SharePointObjectNode, SiteContentTreeViewModel>()
               .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
               .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments || src.IsRootWeb))
               .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
               .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
               .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
               .ForMember(dest => dest.LastModified, opt => opt.MapFrom(src => src.LastUpdated));

            // IncludeBase reuses every member rule of the SharePointObjectNode to
            // SiteContentTreeViewModel map, so edits there carry into the extended model.
            // AutoMapper requires the extended model to derive from SiteContentTreeViewModel for
            // this to work.
            CreateMap<SharePointObjectNode, SiteContentExtendedTreeViewModel>()
               .IncludeBase<SharePointObjectNode, SiteContentTreeViewModel>();

            // On this source the object type comes from SPObjectTypeID rather than
            // SharePointObjectTypeID. IsUnique still uses the root-web OR rule.
            CreateMap<SharePointObjectInfo, BaseSpObjectTreeNode>()
               .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
               .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
               .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments || src.IsRootWeb))
               .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SPObjectTypeID))
               .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID));

            // This map relies purely on name matching, so a site object can be mapped to
            // SharePointObjectInfo and then to a tree node through the map above.
            CreateMap<SharePointSiteObject, SharePointObjectInfo>();


            // For the groups view, IsUnique is copied straight from HasUniqueRoleAssignments and
            // ignores IsRootWeb.
            CreateMap<SharePointObjectNode, SharePointGroupsViewModel>()
               .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
               .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
               .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
               .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
               .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments));
        }

        /// <summary>
        /// Adds the maps that feed the object and principal hierarchy trees and their shared export
        /// model.
        /// </summary>
        private void hierarchyTreeReports()
        {
            // IsUnique is true only when the object has unique role assignments and is not the
            // root web. For example, a root web with unique assignments gives false, the opposite
            // of the site-content maps. Name goes into ObjectName.
            CreateMap<SharePointObjectNode, ObjectHierarchyTreeViewModel>()
               .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
               .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.SharePointObject))
               .ForMember(dest => dest.SharePointObjectType, opt => opt.MapFrom(src => src.SharePointObjectTypeID))
               .ForMember(dest => dest.ListTemplateType, opt => opt.MapFrom(src => src.ListTemplateTypeID))
               .ForMember(dest => dest.IsUnique, opt => opt.MapFrom(src => src.HasUniqueRoleAssignments && !src.IsRootWeb))
               .ForMember(dest => dest.ObjectName, opt => opt.MapFrom(src => src.Name));

            // PrincipalID becomes DatabaseId and DisplayName becomes Name. EntityType is computed
            // for each record from PrincipalType through the MapToEntityType extension instead of
            // being a constant.
            CreateMap<SiteCollectionAdministratorInfo, PrincipalHierarchyTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => src.PrincipalType.MapToEntityType()))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser));

            // Both hierarchy view models flatten into the same export type by name matching, so
            // members that exist on only one of them stay at their defaults in the other's rows.
            CreateMap<PrincipalHierarchyTreeViewModel, ExportHierarchyTreeViewModels>();
            CreateMap<ObjectHierarchyTreeViewModel, ExportHierarchyTreeViewModels>();
        }
    }
}
