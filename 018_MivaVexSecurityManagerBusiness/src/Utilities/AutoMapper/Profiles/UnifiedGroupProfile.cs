/*
 * Registers AutoMapper mappings that turn unified group, Teams channel and channel-member records
 * into the grid, tree and general-info view models that the business layer hands out. It also
 * registers a few conversions between data types. Each map names only the members whose source
 * differs in name or needs a computed or constant value; AutoMapper fills every other destination
 * member by matching names. The constructor only records the maps. A mapper configuration built
 * with this profile applies them whenever Map is called for a matching source and destination
 * pair.
 */
using System.Collections.Generic;
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.DTO.Principal;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.Audit;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Cleanup;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Business.LoadingStateService;
using MivaVex.SecurityManager.Business.Models.GridViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.GeneralInfoViewModels;
using MivaVex.SecurityManager.Business.Models.GridViewModels.Tasks;
using MivaVex.SecurityManager.Business.Models.GridViewModels.UserViewModels;
using MivaVex.SecurityManager.Business.Models.TreeViewModels;
using MivaVex.SecurityManager.Business.Services.Models;
using MivaVex.SecurityManager.Business.Utilities.AutoMapper.Resolvers;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// Holds no state of its own; its only content is the map definitions its constructor adds to
    /// the inherited Profile.
    /// </summary>
    public class UnifiedGroupProfile : Profile
    {
        /// <summary>
        /// Some destination types, such as TeamsWithPrivateChannelsViewModel, are reached from more
        /// than one source type, so the map that applies depends on the source type passed to Map.
        /// </summary>
        public UnifiedGroupProfile()
        {
            // ReverseMap also registers UnifiedGroupData to ConnectedUnifiedGroup, so the same
            // name-matching rules apply in both directions. No member is customised, so a property
            // renamed on either side is not copied unless a ForMember is added.
            CreateMap<ConnectedUnifiedGroup, UnifiedGroupData>().ReverseMap();
            
            // Each raw last-activity value is wrapped in a new ActivityDateTime, so the grid
            // works with that type rather than the raw source value. The archived and deleted
            // fields take display names for showing and the matching ids for follow-up actions.
            CreateMap<UnifiedGroupOverviewData, GroupOverviewGridViewModel>()
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity)))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity)))
                .ForMember(dest => dest.ArchivedBy, opt => opt.MapFrom(src => src.ArchivedByDisplayName))
                .ForMember(dest => dest.DeletedBy, opt => opt.MapFrom(src => src.DeletedByDisplayName))
                .ForMember(dest => dest.DeletedByPrincipalId, opt => opt.MapFrom(src => src.DeletedById))
                .ForMember(dest => dest.ArchivedByPrincipalId, opt => opt.MapFrom(src => src.ArchivedById));
            
            // Identity and name come from PrincipalId and DisplayName. The role is not copied but
            // computed by GroupMemberRoleResolver, which receives the whole membership record as
            // its source value. The next two maps repeat these five rules, so a change here should
            // be made in all three to keep the membership views consistent.
            CreateMap<UnifiedGroupMembershipInfo, UnifiedGroupMembershipViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.RoleType, opt => opt.MapFrom<GroupMemberRoleResolver, UnifiedGroupMembershipInfo>(src => src))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted));

            // Same five rules as the grid membership map, plus GroupId, so each tree node keeps
            // the id of the group it belongs to.
            CreateMap<UnifiedGroupMembershipInfo, GroupMembershipsTreeViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.RoleType, opt => opt.MapFrom<GroupMemberRoleResolver, UnifiedGroupMembershipInfo>(src => src))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.GroupId, opt => opt.MapFrom(src => src.GroupId));

            // Same five rules again. Ignore leaves AuditItem at its default and stops
            // configuration validation from reporting it as unmapped.
            CreateMap<UnifiedGroupMembershipInfo, PermissionsReviewGroupMembershipViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.RoleType, opt => opt.MapFrom<GroupMemberRoleResolver, UnifiedGroupMembershipInfo>(src => src))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.IsDeleted, opt => opt.MapFrom(src => src.IsDeleted))
                .ForMember(dest => dest.AuditItem, opt => opt.Ignore());

            // Renames group columns for the details grid: Title becomes Name, ID becomes
            // DatabaseId, the connected site's URL and ID feed the site columns, and Visibility is
            // shown as Privacy. The four last-activity values are wrapped in ActivityDateTime just
            // as in the overview map, so both grids get the same type for those columns.
            CreateMap<UnifiedGroupData, GroupDetailsGridViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Title))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.ConnectedSite, opt => opt.MapFrom(src => src.ConnectedSiteCollectionUrl))
                .ForMember(dest => dest.ConnectedSiteDatabaseId, opt => opt.MapFrom(src => src.ConnectedSiteCollectionID))
                .ForMember(dest => dest.Privacy, opt => opt.MapFrom(src => src.Visibility))
                .ForMember(dest => dest.SharePointLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.SharePointLastActivity)))
                .ForMember(dest => dest.ExchangeLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.ExchangeLastActivity)))
                .ForMember(dest => dest.YammerLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.YammerLastActivity)))
                .ForMember(dest => dest.TeamsLastActivity, opt => opt.MapFrom(src => new ActivityDateTime(src.TeamsLastActivity)));

            // Orphaned groups share a grid view model with other kinds of resource, so EntityType
            // is fixed to GROUP for every row. The BlockedAdmins lambda runs once per mapping, so
            // each row gets its own new empty list and never null. Users holds a count taken from
            // MemberCount (MemberCount 12 gives Users 12), not a list of users.
            CreateMap<OrphanedGroupData, OrphanedResourcesGridViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.GroupName))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.GroupID))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.GROUP))
                .ForMember(dest => dest.BlockedAdmins, opt => opt.MapFrom(src => new List<UserBasicViewModel>()))
                .ForMember(dest => dest.Users, opt => opt.MapFrom(src => src.MemberCount))
                .ForMember(dest => dest.SiteType, opt => opt.MapFrom(src => src.SiteType))
                .ForMember(dest => dest.Url, opt => opt.MapFrom(src => src.GroupSiteUrl));

            // Turns a group owner into a people-picker entry: Id takes the SharePoint id and
            // DisplayId the Name field. PrincipalType is always M365GROUPOWNER, and IsExternalUser
            // is set to false for every owner whatever the source holds.
            CreateMap<UnifiedGroupOwnerDTO, PeoplePickerPrincipalDTO>()
                .ForMember(dest => dest.Id, opt => opt.MapFrom(src => src.SharePointId))
                .ForMember(dest => dest.DisplayId, opt => opt.MapFrom(src => src.Name))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => PrincipalTypeEnum.M365GROUPOWNER))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => false))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled));

            // Builds the per-group loading-state record, with IsTeam taken from the IsTeam
            // extension on SiteType. GetValueOrDefault means a group with no connected site id
            // gets the underlying type's default, such as 0 for an integer, instead of null.
            // LoadingState is ignored and keeps its default, so the code that creates this record
            // must set it.
            CreateMap<UnifiedGroupData, GroupLoadingStateInfo>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.GroupGuid, opt => opt.MapFrom(src => src.GroupObjectID))
                .ForMember(dest => dest.GroupName, opt => opt.MapFrom(src => src.Title))
                .ForMember(dest => dest.IsTeam, opt => opt.MapFrom(src => src.SiteType.IsTeam()))
                .ForMember(dest => dest.ConnectedSiteDatabaseId, opt => opt.MapFrom(src => src.ConnectedSiteCollectionID.GetValueOrDefault()))
                .ForMember(dest => dest.LoadingState, opt => opt.Ignore())
                .ForMember(dest => dest.LastRefreshTime, opt => opt.MapFrom(src => src.LastRefresh));
            
            // Copies a stored channel into TeamChannelData, renaming its ID, group link, name and
            // description fields. Privacy is cast to a nullable ChannelPrivacyEnum.
            // ConnectedSiteGuid is read from the related ConnectedSiteCollection object rather
            // than from a column on the channel itself.
            CreateMap<MicrosoftTeamsChannel, TeamChannelData>()
                .ForMember(dest => dest.ChannelDbId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.ChannelObjectId, opt => opt.MapFrom(src => src.ChannelObjectID))
                .ForMember(dest => dest.GroupDbId, opt => opt.MapFrom(src => src.ConnectedUnifiedGroupID))
                .ForMember(dest => dest.DisplayName, opt => opt.MapFrom(src => src.ChannelName))
                .ForMember(dest => dest.Description, opt => opt.MapFrom(src => src.ChannelDescription))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email))
                .ForMember(dest => dest.WebUrl, opt => opt.MapFrom(src => src.WebUrl))
                .ForMember(dest => dest.Privacy, opt => opt.MapFrom(src => (ChannelPrivacyEnum?)src.Privacy))
                .ForMember(dest => dest.ConnectedSiteId, opt => opt.MapFrom(src => src.ConnectedSiteID))
                .ForMember(dest => dest.ConnectedSiteGuid, opt => opt.MapFrom(src => src.ConnectedSiteCollection.SiteGuid))
                .ForMember(dest => dest.FolderSpId, opt => opt.MapFrom(src => src.FolderSpID))
                .ForMember(dest => dest.Privacy, opt => opt.MapFrom(src => (ChannelPrivacyEnum?) src.Privacy));

            // For the channel grid, NullSubstitute turns a null Description, Email or WebUrl into
            // an empty string, so those text columns never receive null. DatabaseId is the
            // channel's own id and GroupDbId is the owning group's id. AuditInfoType is fixed to
            // URL for every row, and AuditItem is ignored and stays at its default.
            CreateMap<TeamChannelData, TeamChannelGridViewModel>()
               .ForMember(dest => dest.Description, opt => opt.NullSubstitute(string.Empty))
               .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
               .ForMember(dest => dest.Email, opt => opt.NullSubstitute(string.Empty))
               .ForMember(dest => dest.WebUrl, opt => opt.NullSubstitute(string.Empty))
               .ForMember(dest => dest.ChannelPrivacy, opt => opt.MapFrom(src => src.Privacy))
               .ForMember(dest => dest.GroupDbId, opt => opt.MapFrom(src => src.GroupDbId))
               .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ChannelDbId))
                .ForMember(dest => dest.AuditInfoType, opt => opt.MapFrom(src => AuditInfoEnum.URL))
                .ForMember(dest => dest.AuditItem, opt => opt.Ignore());

            // Maps a channel into the view model that is shared with groups and channel users. The
            // row is marked with EntityType PRIVATECHANNEL and AuditInfoType PrivateChannel. Url
            // comes from the connected site, and GroupDbId holds the owning group's id.
            CreateMap<TeamChannelData, TeamsWithPrivateChannelsViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ChannelDbId))
                .ForMember(dest => dest.Url, opt => opt.MapFrom(src => src.ConnectedSiteUrl))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.PRIVATECHANNEL))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName))
                .ForMember(dest => dest.GroupDbId, opt => opt.MapFrom(src => src.GroupDbId))
                .ForMember(dest => dest.ChannelPrivacy, opt => opt.MapFrom(src => src.Privacy))
                .ForMember(dest => dest.AuditInfoType, opt => opt.MapFrom(src => AuditInfoEnum.PrivateChannel))
                .ForMember(dest => dest.AuditItem, opt => opt.Ignore());

            // Maps a group into the same view model as its channels and channel users, marked by
            // EntityType GROUP. Children starts as a new empty list for each group, so it is never
            // null and no two groups share one list.
            CreateMap<UnifiedGroupData, TeamsWithPrivateChannelsViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.Title))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ID))
                .ForMember(dest => dest.Url, opt => opt.MapFrom(src => src.ConnectedSiteCollectionUrl))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.GROUP))
                .ForMember(dest => dest.Children, opt => opt.MapFrom(src => new List<TreeListData>()));

            // Maps a channel member into that same view model with EntityType PRIVATECHANNELUSER.
            // The ?? fallbacks turn a null display name or email into an empty string; for
            // example, DisplayName null gives Name "". ExternalUser and AccountEnabled feed
            // IsExternalUser and SignInEnabled.
            CreateMap<TeamChannelUser, TeamsWithPrivateChannelsViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName ?? string.Empty))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email ?? string.Empty))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.IsOwner, opt => opt.MapFrom(src => src.IsOwner))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.PRIVATECHANNELUSER));
            
            // Applies the same member rules as the previous map to the private-channel memberships
            // grid, so the two should be changed together.
            CreateMap<TeamChannelUser, PrivateChannelMembershipsGridViewModel>()
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName ?? string.Empty))
                .ForMember(dest => dest.Email, opt => opt.MapFrom(src => src.Email ?? string.Empty))
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.PrincipalID))
                .ForMember(dest => dest.IsOwner, opt => opt.MapFrom(src => src.IsOwner))
                .ForMember(dest => dest.PrincipalType, opt => opt.MapFrom(src => src.PrincipalType))
                .ForMember(dest => dest.IsExternalUser, opt => opt.MapFrom(src => src.ExternalUser))
                .ForMember(dest => dest.SignInEnabled, opt => opt.MapFrom(src => src.AccountEnabled))
                .ForMember(dest => dest.EntityType, opt => opt.MapFrom(src => EntityTypeEnum.PRIVATECHANNELUSER));

            // Sets only the id and name explicitly; every other member of the private-channel
            // general-info view relies on a matching name in TeamChannelData.
            CreateMap<TeamChannelData, PrivateChannelGeneralInfoViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ChannelDbId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));
            
            // Uses the same two renames as the private-channel view, with the remaining members
            // again matched by name.
            CreateMap<TeamChannelData, StandardChannelGeneralInfoViewModel>()
                .ForMember(dest => dest.DatabaseId, opt => opt.MapFrom(src => src.ChannelDbId))
                .ForMember(dest => dest.Name, opt => opt.MapFrom(src => src.DisplayName));
        }
    }
}
