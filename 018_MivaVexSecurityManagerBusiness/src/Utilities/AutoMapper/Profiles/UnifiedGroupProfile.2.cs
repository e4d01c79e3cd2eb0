/*
 * Sets up AutoMapper maps that turn group, membership, owner, orphaned-group and Teams channel
 * data from the repository and DTO layers into grid, tree, general-info, people-picker and
 * loading-state models. Every map is registered in the constructor, so all of them exist once a
 * mapper configuration that includes this profile is built, and callers then convert through
 * IMapper. Some maps chain: a MicrosoftTeamsChannel first becomes TeamChannelData, which is then
 * mapped again into channel grid, private-channel and general-info models. Destination members
 * that no ForMember call names are filled by AutoMapper's same-name matching.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.BaseModels.BaseTreeModels;
using MivaVex.SecurityManager.Base.DTO.Principal;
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
using MivaVex.SecurityManager.DataLayer;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Utilities.AutoMapper.Profiles
{
    /// <summary>
    /// A Profile subclass, so AutoMapper can pick it up by assembly scanning or by an explicit
    /// AddProfile call, and read its maps when the configuration is created.
    /// </summary>
    public class UnifiedGroupProfile : Profile
    {
        /// <summary>
        /// The order of the CreateMap calls has no effect on the result, because AutoMapper
        /// resolves each source and destination pair by type when Map is called.
        /// </summary>
        public UnifiedGroupProfile()
        {
            // Name comes from DisplayName and ResourceUrl from Url; the remaining members are
            // listed with the same source name, which pins them even if a naming convention would
            // otherwise pick a different member.
            CreateMap<UnifiedGroupOverviewData, GroupOverviewGridViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Recertification, opts => opts.MapFrom(s => s.Recertification))
                .ForMember(d => d.LastModified, opts => opts.MapFrom(s => s.LastModified))
                .ForMember(d => d.Created, opts => opts.MapFrom(s => s.Created))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName))
                .ForMember(d => d.ResourceUrl, opts => opts.MapFrom(s => s.Url))
                .ForMember(d => d.MembersCount, opts => opts.MapFrom(s => s.MembersCount))
                .ForMember(d => d.GuestCount, opts => opts.MapFrom(s => s.GuestCount));

            // The same five membership fields are copied here and in the tree and
            // permissions-review maps below, so a field added to UnifiedGroupMembershipInfo has to
            // be added to each map that should carry it.
            CreateMap<UnifiedGroupMembershipInfo, UnifiedGroupMembershipViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.Name))
                .ForMember(d => d.Type, opts => opts.MapFrom(s => s.Type))
                .ForMember(d => d.IsExternal, opts => opts.MapFrom(s => s.IsExternal))
                .ForMember(d => d.IsExternalMember, opts => opts.MapFrom(s => s.IsExternalMember));

            // ViewSubItems is ignored, so this map never fills the tree's child list and leaves it
            // at whatever the tree model itself sets; child nodes have to be attached by the
            // caller after mapping.
            CreateMap<UnifiedGroupMembershipInfo, GroupMembershipsTreeViewModel>()
              .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
              .ForMember(d => d.Name, opts => opts.MapFrom(s => s.Name))
               .ForMember(d => d.Type, opts => opts.MapFrom(s => s.Type))
                .ForMember(d => d.IsExternal, opts => opts.MapFrom(s => s.IsExternal))
                .ForMember(d => d.IsExternalMember, opts => opts.MapFrom(s => s.IsExternalMember))
                .ForMember(d => d.ViewSubItems, opts => opts.Ignore());

            // DisabledSubItemsNames is ignored, so it keeps the destination's own initial value
            // and is not taken from the membership data.
            CreateMap<UnifiedGroupMembershipInfo, PermissionsReviewGroupMembershipViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.Name))
                .ForMember(d => d.Type, opts => opts.MapFrom(s => s.Type))
                .ForMember(d => d.IsExternal, opts => opts.MapFrom(s => s.IsExternal))
                .ForMember(d => d.IsExternalMember, opts => opts.MapFrom(s => s.IsExternalMember))
                .ForMember(d => d.DisabledSubItemsNames, opts => opts.Ignore());

            // The four date members are ignored, so AutoMapper's configuration validation does not
            // report them as unmapped, and they keep whatever the grid model sets until a caller
            // assigns them after mapping.
            CreateMap<UnifiedGroupData, GroupDetailsGridViewModel>()
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Url))
                .ForMember(d => d.Users, opts => opts.MapFrom(s => s.MailEnabled))
                .ForMember(d => d.EmailAdress, opts => opts.MapFrom(s => s.Mail))
                .ForMember(d => d.GroupPrivacy, opts => opts.MapFrom(s => s.Visibility))
                .ForMember(d => d.Owner, opts => opts.MapFrom(s => s.Owner))
                .ForMember(d => d.CreationDate, opts => opts.Ignore())
                .ForMember(d => d.LastActivityDate, opts => opts.Ignore())
                .ForMember(d => d.DateLastUpdateGroup, opts => opts.Ignore())
                .ForMember(d => d.DateLastUpdateMembership, opts => opts.Ignore());

            // Each destination member is bound to an explicitly named source member, so the result
            // does not depend on same-name matching for any of these seven fields.
            CreateMap<OrphanedGroupData, OrphanedResourcesGridViewModel>()
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName))
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.EntityType))
                .ForMember(d => d.Owners, opts => opts.MapFrom(s => s.Owners))
                .ForMember(d => d.SiteId, opts => opts.MapFrom(s => s.WhenCreated))
                .ForMember(d => d.SiteType, opts => opts.MapFrom(s => s.Type))
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Name));

            // Email is taken from PrincipalName. Licensed and Enabled are ignored, so a principal
            // produced from an owner keeps the DTO's own initial values for those two flags.
            CreateMap<UnifiedGroupOwnerDTO, PeoplePickerPrincipalDTO>()
              .ForMember(d => d.Email, opts => opts.MapFrom(s => s.PrincipalName))
              .ForMember(d => d.DisplayName, opts => opts.MapFrom(s => s.DisplayName))
              .ForMember(d => d.FirstName, opts => opts.MapFrom(s => s.FirstName))
              .ForMember(d => d.LastName, opts => opts.MapFrom(s => s.LastName))
              .ForMember(d => d.PrincipalType, opts => opts.MapFrom(s => s.PrincipalType))
              .ForMember(d => d.Licensed, opts => opts.Ignore())
              .ForMember(d => d.Enabled, opts => opts.Ignore());

            // HubId is taken from SiteId. IsVisible, ItemsInScopeCount, LoadingState and
            // TimeElapsed are ignored here, because only the identifying fields come from the
            // group data and the rest stay at their initial values.
            CreateMap<UnifiedGroupData, GroupLoadingStateInfo>()
              .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
              .ForMember(d => d.HubId, opts => opts.MapFrom(s => s.SiteId))
              .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Url))
              .ForMember(d => d.IsVisible, opts => opts.Ignore())
              .ForMember(d => d.ItemsInScopeCount, opts => opts.Ignore())
              .ForMember(d => d.LoadingState, opts => opts.Ignore())
              .ForMember(d => d.TimeElapsed, opts => opts.Ignore());

            // Id, TeamChannelID, GroupID and TeamsChannelID all receive TeamsChannelId, so later
            // maps that read Id or GroupID from TeamChannelData get the channel id. Membership is
            // the count of ChannelExternalMembers; for example, a channel with 3 external members
            // gets Membership 3.
            CreateMap<MicrosoftTeamsChannel, TeamChannelData>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.TeamsChannelId))
                .ForMember(d => d.DisplayName, opts => opts.MapFrom(s => s.ChannelName))
                .ForMember(d => d.ParentId, opts => opts.MapFrom(s => s.ParentId))
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Url))
                .ForMember(d => d.TeamChannelID, opts => opts.MapFrom(s => s.TeamsChannelId))
                .ForMember(d => d.ParentGroupId, opts => opts.MapFrom(s => s.ParentGroupId))
                .ForMember(d => d.GroupID, opts => opts.MapFrom(s => s.TeamsChannelId))
                .ForMember(d => d.ChannelTypeName, opts => opts.MapFrom(s => s.ChannelPrivacy))
                .ForMember(d => d.Membership, opts => opts.MapFrom(s => s.ChannelExternalMembers.Count))
                .ForMember(d => d.TeamsChannelID, opts => opts.MapFrom(s => s.TeamsChannelId))
                .ForMember(d => d.TeamsChannelType, opts => opts.MapFrom(s => s.ChannelPrivacy))
                .ForMember(d => d.ChannelTypeName, opts => opts.MapFrom(s => s.ChannelPrivacy));

            // PeopleCount comes from Membership, so after the channel map above it is the
            // external-member count (3 in that example). Policies is the number of entries in
            // TeamChannelPermissions, and GroupOwnersEmail is ignored and left for the caller to
            // fill.
            CreateMap<TeamChannelData, TeamChannelGridViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName))
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Url))
                .ForMember(d => d.GroupId, opts => opts.MapFrom(s => s.GroupID))
                .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.TeamsChannelType))
                .ForMember(d => d.ChannelType, opts => opts.MapFrom(s => s.TeamsChannelType))
                .ForMember(d => d.PeopleCount, opts => opts.MapFrom(s => s.Membership))
                .ForMember(d => d.Policies, opts => opts.MapFrom(s => s.TeamChannelPermissions.Count))
                .ForMember(d => d.AuditInformation, opts => opts.MapFrom(s => s.AuditInformation))
                .ForMember(d => d.GroupOwnersEmail, (opts) => opts.Ignore());

            // EntityType and ChannelType both take TeamsChannelType, and GroupId takes GroupID,
            // which the channel map fills with the channel id.
            CreateMap<TeamChannelData, TeamsWithPrivateChannelsViewModel>()
               .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
               .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName))
               .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.TeamsChannelType))
               .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Url))
               .ForMember(d => d.GroupId, opts => opts.MapFrom(s => s.GroupID))
               .ForMember(d => d.ChannelType, opts => opts.MapFrom(s => s.TeamsChannelType))
               .ForMember(d => d.AuditInformation, opts => opts.MapFrom(s => s.AuditInformation))
               .ForMember(d => d.GroupOwnersEmail, (opts) => opts.Ignore());


            // Url is taken from Mail. The ViewSubItems resolver always returns null, so a group
            // mapped this way leaves ViewSubItems null instead of keeping an existing list;
            // children have to be added after mapping.
            CreateMap<UnifiedGroupData, TeamsWithPrivateChannelsViewModel>()
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName))
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.Mail))
                .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.TeamsChannelType))
                .ForMember(d => d.ViewSubItems, (opts) => opts.MapFrom<List<TreeListData>>((x, y, prop, member) => null));

            // Id and GroupId are both built as the channel id, a colon, then the principal id;
            // channel "c1" with principal "p7" gives "c1:p7", so the same principal in two
            // channels gets two distinct ids. IsExternalMember takes IsExternal, while IsExternal
            // itself is ignored.
            CreateMap<TeamChannelUser, TeamsWithPrivateChannelsViewModel>()
                 .ForMember(d => d.Id, (opts) => opts.MapFrom((x, y, prop, member) => $"{x.TeamsChannelId}:{x.PrincipalId}"))
                 .ForMember(d => d.Name, opts => opts.MapFrom(s => s.PrincipalName))
                 .ForMember(d => d.GroupId, (opts) => opts.MapFrom((x, y, prop, member) => $"{x.TeamsChannelId}:{x.PrincipalId}"))
                 .ForMember(d => d.Url, opts => opts.MapFrom(s => s.PrincipalEmail))
                 .ForMember(d => d.IsExternal, opts => opts.Ignore())
                 .ForMember(d => d.PrincipalType, opts => opts.MapFrom(s => s.PrincipalType))
                 .ForMember(d => d.IsExternalMember, opts => opts.MapFrom(s => s.IsExternal))
                 .ForMember(d => d.HasUniquePermissions, opts => opts.Ignore())
                 .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.PrincipalType));

            // Create group channels membership 
            CreateMap<TeamChannelUser, PrivateChannelMembershipsGridViewModel>()
                .ForMember(d => d.Id, (opts) => opts.MapFrom((x, y, prop, member) => $"{x.TeamsChannelId}:{x.PrincipalId}"))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.PrincipalName))
                .ForMember(d => d.Url, opts => opts.MapFrom(s => s.PrincipalEmail))
                .ForMember(d => d.IsExternal, opts => opts.Ignore())
                .ForMember(d => d.PrincipalType, opts => opts.MapFrom(s => s.PrincipalType))
                .ForMember(d => d.IsExternalMember, opts => opts.MapFrom(s => s.IsExternal))
                .ForMember(d => d.HasUniquePermissions, opts => opts.Ignore())
                .ForMember(d => d.EntityType, opts => opts.MapFrom(s => s.PrincipalType));

            // PrivateChannelGeneralInfoViewModel map
            CreateMap<TeamChannelData, PrivateChannelGeneralInfoViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName));

            // StandardChannelGeneralInfoViewModel map
            CreateMap<TeamChannelData, StandardChannelGeneralInfoViewModel>()
                .ForMember(d => d.Id, opts => opts.MapFrom(s => s.Id))
                .ForMember(d => d.Name, opts => opts.MapFrom(s => s.DisplayName));
        }
    }
}
