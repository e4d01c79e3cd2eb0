/*
 * Works out, for each private Teams channel, the users who reach the channel's connected
 * SharePoint site through group role assignments, and flags the owners. The main method chains
 * several lookups: channel to connected site, site to root web object id, role assignments on
 * those root webs, then members of the assigned groups, and finally maps the members back to
 * channel ids. Sites are limited to those the caller's security context permits, so channels on
 * sites that are not permitted get no entry. The single-channel overload loads one channel and
 * runs the same pipeline.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO.Sites;
using MivaVex.SecurityManager.Base.Interfaces;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal.PrincipalWithHierarchy;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.UnifiedGroup;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Services.Contracts;
using MivaVex.SecurityManager.Business.Services.Models;
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;

namespace MivaVex.SecurityManager.Business.Services.Implementations
{
	public class UnifiedGroupsService: IUnifiedGroupsService
	{
		private readonly ISitesRepository _sitesRepository;
		private readonly ISharePointObjectsRepository _sharePointObjectsRepository;
		private readonly IPrincipalRepository _principalRepository;
		private readonly IUnifiedGroupsRepository _groupsRepository;
		private readonly IMapper _mapper;


		public UnifiedGroupsService(ISitesRepository sitesRepository,
									ISharePointObjectsRepository sharePointObjectsRepository,
									IPrincipalRepository principalRepository,
									IUnifiedGroupsRepository groupsRepository,
									IMapper mapper)
		{
			this._sitesRepository = sitesRepository;
			this._sharePointObjectsRepository = sharePointObjectsRepository;
			this._principalRepository = principalRepository;
			this._groupsRepository = groupsRepository;
			this._mapper = mapper;
		}

		/// <summary>
		/// The result is keyed by ChannelDbId. Channels without a connected site are dropped. A
		/// channel appears only if at least one matching assignment links back to it.
		/// </summary>
		public async Task<Dictionary<int, List<TeamChannelUser>>> GetPrivateChannelUsers(int tenantId,
																						 List<TeamChannelData> channels,
																						 IPointSecurityContext pointSecurityContext)
		{
			Dictionary<int, int> siteChannelLookup = new Dictionary<int, int>();
			Dictionary<int, int> rootWebSiteLookup = new Dictionary<int, int>();
			Dictionary<int, List<TeamChannelUser>> channelUsersLookup = new Dictionary<int, List<TeamChannelUser>>();
			Dictionary<int, List<PrincipalWithHierarchyInfo>> groupMembershipsLookup = new Dictionary<int, List<PrincipalWithHierarchyInfo>>();

			// Channel siteIds
			List<int> privateChannelSiteIds = new List<int>();
			channels.ForEach(channel =>
							 {
								 if (!channel.ConnectedSiteId.HasValue)
								 {
									 return;
								 }

								 // Dictionary.Add throws ArgumentException if two channels share
								 // the same ConnectedSiteId.
								 siteChannelLookup.Add(channel.ConnectedSiteId.Value, channel.ChannelDbId);
								 privateChannelSiteIds.Add(channel.ConnectedSiteId.Value);
							 });

			// Site data, including channel site root web id
			var sitePermissions = pointSecurityContext.GetSitePermissions(tenantId).IntersectWith(privateChannelSiteIds);

			// Only sites in both the permitted set and the channel site ids are loaded.
			List<SiteInfo> privateChannelSites = (await _sitesRepository.GetAllSiteInfosAsync(tenantId, sitePermissions)).ToList();

			List<int> privateChannelSiteRootWebIds = new List<int>();
			privateChannelSites.ForEach(info =>
										{
											if (!info.SharePointObjectID.HasValue)
											{
												return;
											}

											// Root web ids map back to site DatabaseId. A
											// duplicate SharePointObjectID would also throw here.
											rootWebSiteLookup.Add(info.SharePointObjectID.Value, info.DatabaseId);
											privateChannelSiteRootWebIds.Add(info.SharePointObjectID.Value);
										});

			// Role assignments
			var groupRoleAssignments = (await _sharePointObjectsRepository.GetRoleAssignmentsForScopeIdsAsync(tenantId,
																											  new FilterValue<int>(privateChannelSiteRootWebIds),
																											  FilterValue<int>.AllSelected,
																											  new FilterValue<int> { 3 },
																											  FilterValue<int>.AllSelected,
																											  FilterValue<int>.AllSelected)).ToList();


			// Group information (get members)
			var groupIds = groupRoleAssignments.Select(group => group.PrincipalID).ToList();
			// Members come back as a flat list, with ParentID naming the group each one belongs
			// to. Entries without a ParentID are skipped below.
			var groupMembers = (await _principalRepository.GetGroupMembers(tenantId,
																		   new FilterValue<int>(groupIds),
																		   FilterValue<int>.AllSelected,
																		   FilterValue<int>.AllSelected,
																		   CancellationToken.None,
																		   1)).ToList(); // Nesting level = 1, as in report tool

			groupMembers.ForEach(member =>
								 {
									 if (!member.ParentID.HasValue)
									 {
										 return;
									 }

									 if (!groupMembershipsLookup.ContainsKey(member.ParentID.Value))
									 {
										 groupMembershipsLookup[member.ParentID.Value] = new List<PrincipalWithHierarchyInfo>();
									 }

									 groupMembershipsLookup[member.ParentID.Value].Add(member);
								 });

			// Keyed by site database id. Each entry's SpId is compared with an assignment's ID to
			// decide ownership.
			Dictionary<int, SharePointSiteRolesDto> fullControlSharePointSiteRoles = await _sitesRepository.GetAllFullControlSharePointSiteRoles();

			// Map principal with role assignments / and users with roles
			groupRoleAssignments.ForEach(assignment =>
										 {
											 // Only assignments with PrincipalTypeID 3 are mapped.
											 if (assignment.PrincipalTypeID != 3)
											 {
												 return;
											 }

											 // Trace: assignment.ScopeID (root web) leads to the
											 // site id, and that leads to the channel id. A
											 // missing link at any step skips the assignment.
											 if (!rootWebSiteLookup.TryGetValue(assignment.ScopeID, out var siteId))
											 {
												 return;
											 }

											 if (!siteChannelLookup.TryGetValue(siteId, out var relatedChannelId))
											 {
												 return;
											 }

											 // The channel's list is created before the membership
											 // check. A matched group with no members still leaves
											 // an empty list for the channel.
											 if (!channelUsersLookup.ContainsKey(relatedChannelId))
											 {
												 channelUsersLookup[relatedChannelId] = new List<TeamChannelUser>();
											 }

											 // The SharePoint group is an owner (eg "Full Control")..
											 bool isOwner = fullControlSharePointSiteRoles.TryGetValue(siteId, out var spSiteRoles) && spSiteRoles.SpId == assignment.ID;

											 // Ownership is decided per assignment. It is true
											 // only when the site's full-control entry has an SpId
											 // equal to this assignment's ID.
											 if (!groupMembershipsLookup.TryGetValue(assignment.PrincipalID, out var principalMembers))
											 {
												 return;
											 }

											 // AfterMap stamps every mapped user with the channel
											 // id and this assignment's owner flag.
											 _mapper.Map<IEnumerable<PrincipalWithHierarchyInfo>, IEnumerable<TeamChannelUser>>(principalMembers, opt => opt.AfterMap((src, dest) => dest.ForEach(user =>
																																																								{
																																																									user.ChannelId = relatedChannelId;

																																																									// If the user is member of the group which has "Full Control" permission, than he is also owner
																																																									user.IsOwner = isOwner;
																																																								})))
												 .ToList()
												 .ForEach(user =>
														  {
															  // Users are merged by PrincipalID, so someone
															  // reached through several groups appears once. The
															  // owner flag can only go from false to true. For
															  // example, a user found first through a non-owner
															  // group and then through an owner group ends up as
															  // one entry with IsOwner true.
															  var existingUser = channelUsersLookup[relatedChannelId].FirstOrDefault(u => u.PrincipalID == user.PrincipalID);
															  if (existingUser != null)
															  {
																  if (user.IsOwner)
																  {
																	  existingUser.IsOwner = true;
																  }
															  }
															  else
															  {
																  channelUsersLookup[relatedChannelId].Add(user);
															  }
														  });
										 });

			return channelUsersLookup;
		}

		public async Task<IEnumerable<TeamChannelUser>> GetPrivateChannelUsers(int tenantId,
																			   int channelId,
																			   IPointSecurityContext pointSecurityContext)
		{
			// Loads a single channel and wraps it in a one-item list for the main method.
			TeamChannelData channel = await this._groupsRepository.GetTeamChannelDataAsync(channelId);
			// The lookup uses channelId as the key, so it finds the entry only when the loaded
			// channel's ChannelDbId equals that value. Otherwise an empty list is returned.
			return (await GetPrivateChannelUsers(tenantId, new List<TeamChannelData> { channel }, pointSecurityContext)).TryGetValue(channelId, out var value) ? value : new List<TeamChannelUser>();
		}
	}
}
