/*
 * Discovers a tenant's SharePoint site collections, groups, OneDrives and private channel sites
 * through graph loaders and an auto-discovery client, maps them to database entries and saves them
 * through SqlHelper. The stored site collection rows in _connectedSiteCollections are loaded and
 * refreshed only by FetchAndSaveSiteCollectionsAsync. The group, OneDrive and private channel
 * methods read those rows, so that method must run first or their Where calls throw on a null
 * list. The auto-discovery client and the sharing-properties lookup are built on first use and
 * then reused for the life of the helper.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

using MivaVex.SecurityManager.AutoDiscoverWorker.Database;
using MivaVex.SecurityManager.AutoDiscoverWorker.Model;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.AutoDiscovery;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders;
using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.SPO.Tenants;

namespace MivaVex.SecurityManager.AutoDiscoverWorker.Bus.Helper
{
	public class DiscoverObjectsHelper
	{
		private readonly int _tenantId;
		private IGroupGraphLoader _groupGraphLoader;
		private ITenantGraphLoader _tenantGraphLoader;
		private readonly IPointAuthenticationContext _pointAuthenticationContext;
		/// <summary>
		/// Snapshot of the tenant's stored site collection rows, used to carry over stored states
		/// and to match groups and personal or channel sites to their row ids.
		/// </summary>
		private List<ConnectedSiteCollectionEntry> _connectedSiteCollections;
		/// <summary>
		/// Delta token handed to the hard-deleted group query in FetchAndSaveGroupsAsync.
		/// </summary>
		private readonly string _securityGroupDeltaToken;
		private readonly ITenantPropertiesCache _tenantPropertiesCache;
		private OnlineAutoDiscovery _onlineAutoDiscovery;
		/// <summary>
		/// Sharing and storage settings keyed by site URL, ignoring case; null until
		/// getSiteCollectionPropertiesInfo first fills it.
		/// </summary>
		private Dictionary<string, SiteCollectionProperties> _siteCollectionToSharingInfoDictionary;

		public DiscoverObjectsHelper(int tenantId,
									IPointAuthenticationContext pointAuthenticationContext,
									string securityGroupDeltaToken,
									ITenantPropertiesCache tenantPropertiesCache)
		{
			_tenantId = tenantId;
			_pointAuthenticationContext = pointAuthenticationContext;
			_securityGroupDeltaToken = securityGroupDeltaToken;
			_tenantPropertiesCache = tenantPropertiesCache;
			initializeLoaders();
		}

		private void initializeLoaders()
		{
			_tenantGraphLoader = GraphLoaderFactory.GetGraphLoader<ITenantGraphLoader>(_pointAuthenticationContext, false);
			_groupGraphLoader = GraphLoaderFactory.GetGraphLoader<IGroupGraphLoader>(_pointAuthenticationContext, false);
		}

		/// <summary>
		/// The first call reads the SharePoint root URL and builds the client; every later call
		/// returns the same instance.
		/// </summary>
		private async Task<OnlineAutoDiscovery> getOnlineAutoDiscoveryInstance()
		{
			if (_onlineAutoDiscovery != null) return _onlineAutoDiscovery;
			string rootUrl = await _tenantPropertiesCache.GetSharePointRootUrl(_pointAuthenticationContext);
			_onlineAutoDiscovery = new OnlineAutoDiscovery(_pointAuthenticationContext, rootUrl);
			return _onlineAutoDiscovery;
		}

		/// <summary>
		/// Fetched once per helper; ToDictionary throws if two returned URLs differ only in case.
		/// </summary>
		private async Task<Dictionary<string, SiteCollectionProperties>> getSiteCollectionPropertiesInfo()
		{
			if (_siteCollectionToSharingInfoDictionary != null)
			{
				return _siteCollectionToSharingInfoDictionary;
			}
			List<SiteCollectionProperties> siteCollections = await (await getOnlineAutoDiscoveryInstance()).GetSiteCollectionSharingCapabilitesAsync();
			_siteCollectionToSharingInfoDictionary = siteCollections.ToDictionary(x => x.Url, x => x, StringComparer.InvariantCultureIgnoreCase);
			return _siteCollectionToSharingInfoDictionary;
		}

		public async Task<DiscoveredObject<SiteDetailsEntry, ConnectedSiteCollectionEntry>> FetchAndSaveSiteCollectionsAsync()
		{
			string sharePointRootUrl = await _tenantPropertiesCache.GetSharePointRootUrl(_pointAuthenticationContext);
			OnlineAutoDiscovery autoDiscovery = await getOnlineAutoDiscoveryInstance();

			var siteCollectionPropertiesInfo = await getSiteCollectionPropertiesInfo();
			Dictionary<string, string> templateMap = await autoDiscovery.GetSiteTemplatesAsync();

			// Stored rows are read before mapping so an Archived state can be carried over and
			// rows missing from the fetch can be marked Deleted below.
			_connectedSiteCollections = SqlHelper.GetConnectedSiteCollections(_tenantId);

			// The mapping is a deferred Select, so each enumeration of ConnectedEntries rebuilds
			// the entries from the current field values. A site with a deletion time becomes
			// RecycleBin. Otherwise a stored row with the same SiteGuid in Archived state keeps
			// it, and anything else is Normal. Sharing and storage values are looked up under the
			// URL as given, then with a trailing slash: for "/sites/a" a key "/sites/a/" matches
			// the second lookup, and no match gives null. An unknown or empty template name falls
			// back to "Team Site". The deleted count is the number of mapped entries whose state
			// IsDeletedOrArchived reports.
			DiscoveredObject<SiteDetailsEntry, ConnectedSiteCollectionEntry> discoveredObjects = await
				getObjects(_tenantGraphLoader.GetSiteDetails(sharePointRootUrl), siteCollections => siteCollections.Select(sc =>
				{
					ConnectedSiteCollectionEntry matchingConnectedSiteCollection = _connectedSiteCollections.FirstOrDefault(x => x.SiteGuid == sc.SiteId);
					return new ConnectedSiteCollectionEntry(_tenantId)
					{
						Url = sc.SiteUrl.TrimEnd('/'),
						SiteGuid = sc.SiteId,
						Type = (int)(sc.IsGroupConnected ? SiteTypeEnum.Group : SiteTypeEnum.ClassicSite),
						Name = sc.Title,
						State = sc.TimeDeleted.HasValue ? (int)SiteStateEnum.RecycleBin : matchingConnectedSiteCollection != null && matchingConnectedSiteCollection.State == (int)SiteStateEnum.Archived ? matchingConnectedSiteCollection.State : (int)SiteStateEnum.Normal,
						CreatedOn = sc.TimeCreated,
						DeletedOn = sc.TimeDeleted,
						Template = !string.IsNullOrEmpty(sc?.TemplateName) && templateMap.TryGetValue(sc.TemplateName, out string templateName) ? templateName : "Team Site",
						ExternalSharingCapability = siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl) ? siteCollectionPropertiesInfo[sc.SiteUrl].SharingCapability : siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl + "/") ? siteCollectionPropertiesInfo[sc.SiteUrl + "/"].SharingCapability : (int?)null,
						StorageWarningThresholdMB = siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl) ? siteCollectionPropertiesInfo[sc.SiteUrl].StorageWarningThresholdMB : siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl + "/") ? siteCollectionPropertiesInfo[sc.SiteUrl + "/"].StorageWarningThresholdMB : (long?)null,
						StorageMaxThresholdMB = siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl) ? siteCollectionPropertiesInfo[sc.SiteUrl].StorageMaxThresholdMB : siteCollectionPropertiesInfo.ContainsKey(sc.SiteUrl + "/") ? siteCollectionPropertiesInfo[sc.SiteUrl + "/"].StorageMaxThresholdMB : (long?)null
					};
				}),
				connectedSites => connectedSites.Count(cs => ((SiteStateEnum)cs.State).IsDeletedOrArchived()));

			// Stored rows that are neither private channel nor OneDrive and whose SiteGuid was not
			// fetched are marked Deleted. Those two types are left alone because their own methods
			// handle them.
			var connectedGuids = new HashSet<Guid?>(discoveredObjects.ConnectedEntries.Select(x => x.SiteGuid));
			var groupEntriesForRemoval = _connectedSiteCollections.Where(x => x.Type != (int)SiteTypeEnum.PrivateChannel && x.Type != (int)SiteTypeEnum.OneDrive && !connectedGuids.Contains(x.SiteGuid)).ToList();
			groupEntriesForRemoval.ForEach(x =>
			{
				// An existing deletion time is kept, so repeated runs do not move it forward.
				x.DeletedOn = x.DeletedOn ?? DateTime.UtcNow;
				x.State = (int)SiteStateEnum.Deleted;
			});
			discoveredObjects.DeletedEntriesCount = discoveredObjects.DeletedEntriesCount + groupEntriesForRemoval.Count;

			// Fetched and removed rows are saved in one call. The list is then reloaded so the
			// later methods see ids of newly inserted rows.
			SqlHelper.InsertOrUpdateConnectedSiteCollections(discoveredObjects.ConnectedEntries.Concat(groupEntriesForRemoval));
			_connectedSiteCollections = SqlHelper.GetConnectedSiteCollections(_tenantId);

			return discoveredObjects;
		}

		public async Task<DiscoveredObject<IMsGraphGroup, SecurityGroupEntry>> FetchAndSaveGroupsAsync()
		{
			// Rows without a SiteGuid are skipped. When several rows share a SiteGuid, the group
			// below links to the first one's Id.
			Dictionary<Guid?, List<ConnectedSiteCollectionEntry>> siteCollectionsGroupedBySiteId = _connectedSiteCollections.Where(x => x.SiteGuid.HasValue).GroupBy(x => x.SiteGuid)
				.ToDictionary(x => x.Key, x => x.ToList());

			// A group links to a site collection only when its SiteId is non-empty and present
			// among the stored rows; otherwise the link is null. Guid.Parse throws on an Id that
			// is not a GUID. The deleted count is the number of entries flagged IsDeleted.
			DiscoveredObject<IMsGraphGroup, SecurityGroupEntry> result = await getObjects(getGroupsAsync(), groups => groups.Select(g =>
				new SecurityGroupEntry
				{
					GroupObjectID = Guid.Parse(g.Id),
					ConnectedSiteCollectionID = g.SiteId != Guid.Empty && siteCollectionsGroupedBySiteId.ContainsKey(g.SiteId) ? siteCollectionsGroupedBySiteId[g.SiteId]?.FirstOrDefault()?.Id : null,
					TenantID = _tenantId,
					Title = g.DisplayName,
					CreatedOn = g.CreatedDateTime,
					AuditTeamGuid = getAuditTeamGuid(g),
					Email = g.Mail,
					ProxyAddresses = g.ProxyAddresses,
					Visibility = g.Visibility,
					DeletedOn = g.DeletedDateTime?.DateTime,
					IsDeleted = g.DeletedDateTime.HasValue,
					IsUnifiedGroup = g.IsUnifiedGroup(),
					IsTeamsGroup = g.IsTeamsGroup,
					IsYammerGroup = g.IsYammerGroup(),
					Type = g.Type.HasValue ? (int)g.Type.Value : (int?)null
				}), connectedGroups => connectedGroups.Count(cg => cg.IsDeleted));


			// The upsert returns the groups whose deleted flag changed. Those now not deleted are
			// passed below along with the hard-deleted and restored ids from the delta query. The
			// link id from that query is stored last.
			List<GroupWithChangedDeletedStatus> groupsWithChangedIsDeletedStatus = SqlHelper.InsertOrUpdateConnectedSecurityGroups(result.ConnectedEntries);
			(string GroupDataLinkUniqueId, List<Guid> DeletedGroups, List<Guid> RestoredGroups) = await _groupGraphLoader.GetAllHardDeletedSecurityGroups(_securityGroupDeltaToken);
			SqlHelper.UpdateDeletedSecurityGroups(_tenantId, DeletedGroups, RestoredGroups, groupsWithChangedIsDeletedStatus.Where(x => !x.IsDeleted).Select(x => x.GroupObjectID).ToList());
			SqlHelper.InsertOrUpdateGroupDataLink(_tenantId, GroupDataLinkUniqueId);

			return result;
		}

		/// <summary>
		/// Returns null unless the group is a Teams group with a page URL matching the pattern. The
		/// greedy capture takes everything between "/l/team/" and the last "/conversations", and
		/// percent-escapes are then decoded, so a captured "a%3Ab" becomes "a:b".
		/// </summary>
		private string getAuditTeamGuid(IMsGraphGroup g)
		{
			if (!g.IsTeamsGroup || string.IsNullOrEmpty(g.TeamPageUrl))
				return null;

			var regex = new Regex("https:\\/\\/teams\\.microsoft\\.com\\/l\\/team\\/(.*)\\/conversations", RegexOptions.IgnoreCase);
			var match = regex.Match(g.TeamPageUrl);
			var rawGroupEncodedId = match.Success ? match.Groups[1].Value : null;
			if (rawGroupEncodedId is null) return null;
			var groupId = Uri.UnescapeDataString(rawGroupEncodedId);

			return groupId;
		}

		private async Task<IEnumerable<IMsGraphGroup>> getGroupsAsync()
		{
			string sharePointRootUrl = await _tenantPropertiesCache.GetSharePointRootUrl(_pointAuthenticationContext);
			return await _groupGraphLoader.GetGroupsAsync(false, false, false, false, true, sharePointRootUrl);
		}


		/// <summary>
		/// Personal sites arrive without a SiteGuid and are always saved as Normal OneDrive rows.
		/// Ids come back keyed by trimmed URL, and only sites found in that map produce connected
		/// entries, with the site title used as owner name.
		/// </summary>
		public async Task<DiscoveredObject<SiteInfo, ConnectedSiteEntry>> FetchAndSaveOneDrivesAsync()
		{
			List<SiteInfo> oneDrives = (await getOneDrives()).ToList();
			List<ConnectedSiteCollectionEntry> fetchedSiteCollections = oneDrives.Select(siteDetailsEntry =>
				new ConnectedSiteCollectionEntry(_tenantId)
				{
					Url = siteDetailsEntry.Url.TrimEnd('/'),
					Name = siteDetailsEntry.Title,
					Template = "Personal site",
					Type = (int)SiteTypeEnum.OneDrive,
					ExternalSharingCapability = siteDetailsEntry.SharingCapability,
					StorageWarningThresholdMB = siteDetailsEntry.StorageWarningMB,
					StorageMaxThresholdMB = siteDetailsEntry.StorageUsageMaxMB,
					State = (int)SiteStateEnum.Normal,
					SiteGuid = null
				}).ToList();


			Dictionary<string, int?> connectedSiteCollections = await InsertOrUpdateOneDrivesOrPrivateChannels(fetchedSiteCollections, _connectedSiteCollections.Where(x => x.Type == (int)SiteTypeEnum.OneDrive));

			List<ConnectedSiteEntry> connectedOneDriveSiteEntries = oneDrives
				.Where(o => connectedSiteCollections.ContainsKey(o.Url.TrimEnd('/')))
				.Select(o => new ConnectedSiteEntry
				{
					ConnectedSiteCollectionId = connectedSiteCollections[o.Url.TrimEnd('/')],
					OwnerLoginName = o.Owner,
					OwnerName = o.Title,
					Title = o.Title
				}).ToList();

			// The ids that were saved are passed with state Deleted, and the count SqlHelper
			// returns becomes DeletedEntriesCount.
			int markedDeleteSitesCount = SqlHelper.MarkDeletedSites(
				_tenantId, (int)SiteTypeEnum.OneDrive,
				connectedOneDriveSiteEntries.Where(x => x.ConnectedSiteCollectionId.HasValue).Select(x => x.ConnectedSiteCollectionId.Value).ToList(),
				SiteStateEnum.Deleted
				);

			return new DiscoveredObject<SiteInfo, ConnectedSiteEntry>()
			{
				Fetched = oneDrives,
				ConnectedEntries = connectedOneDriveSiteEntries,
				DeletedEntriesCount = markedDeleteSitesCount
			};
		}

		public async Task<DiscoveredObject<SiteInfo, ConnectedSiteEntry>> FetchAndSavePrivateChannelSiteCollectionsAsync()
		{
			// Keyed by stored URL with ordinal, case-sensitive matching; duplicate stored URLs
			// make ToDictionary throw.
			Dictionary<string, ConnectedSiteCollectionEntry> currentPrivateChannels = _connectedSiteCollections.Where(x => x.Type == (int)SiteTypeEnum.PrivateChannel).ToDictionary(x => x.Url, x => x);
			List<SiteInfo> privateChannelSiteInfos = (await getPrivateChannelSiteCollections()).ToList();
			// A stored Deleted or RecycleBin private channel that appears again becomes Normal. Other stored
			// states, such as Archived, are kept, and new channels start as Normal.
			List<ConnectedSiteCollectionEntry> fetchedSiteCollections = privateChannelSiteInfos.Select(siteDetailsEntry =>
			{
				// The trimmed URL is both the stored value and the key used to look up the
				// existing state.
				string url = siteDetailsEntry.Url.TrimEnd('/');
				return new ConnectedSiteCollectionEntry(_tenantId)
				{
					Url = url,
					Name = siteDetailsEntry.Title,
					Template = "Private channel site",
					ExternalSharingCapability = siteDetailsEntry.SharingCapability,
					StorageWarningThresholdMB = siteDetailsEntry.StorageWarningMB,
					StorageMaxThresholdMB = siteDetailsEntry.StorageUsageMaxMB,
					SiteGuid = null,
					Type = (int)SiteTypeEnum.PrivateChannel,
					State = currentPrivateChannels.ContainsKey(url) ? ((currentPrivateChannels[url].State == (int)SiteStateEnum.Deleted || currentPrivateChannels[url].State == (int)SiteStateEnum.RecycleBin) ? (int)SiteStateEnum.Normal : currentPrivateChannels[url].State) : (int)SiteStateEnum.Normal
				};
			}).ToList();


			Dictionary<string, int?> connectedSiteCollections = await InsertOrUpdateOneDrivesOrPrivateChannels(fetchedSiteCollections, currentPrivateChannels.Values);

			List<ConnectedSiteEntry> connectedOneDriveSiteEntries = privateChannelSiteInfos
				.Where(o => connectedSiteCollections.ContainsKey(o.Url.TrimEnd('/')))
				.Select(o => new ConnectedSiteEntry
				{
					ConnectedSiteCollectionId = connectedSiteCollections[o.Url.TrimEnd('/')],
					OwnerLoginName = o.Owner,
					OwnerName = o.Title,
					Title = o.Title
				}).ToList();

			// Unlike OneDrives, private channel rows are passed with RecycleBin rather than
			// Deleted.
			int markedDeleteSitesCount = SqlHelper.MarkDeletedSites(
				_tenantId, (int)SiteTypeEnum.PrivateChannel,
				connectedOneDriveSiteEntries.Where(x => x.ConnectedSiteCollectionId.HasValue).Select(x => x.ConnectedSiteCollectionId.Value).ToList(),
				SiteStateEnum.RecycleBin
			);

			return new DiscoveredObject<SiteInfo, ConnectedSiteEntry>()
			{
				Fetched = privateChannelSiteInfos,
				ConnectedEntries = connectedOneDriveSiteEntries,
				DeletedEntriesCount = markedDeleteSitesCount
			};
		}


		private async Task<IEnumerable<SiteInfo>> getOneDrives()
		{
			return await (await getOnlineAutoDiscoveryInstance()).DiscoverPersonalSiteCollectionsAsync();
		}

		private async Task<IEnumerable<SiteInfo>> getPrivateChannelSiteCollections()
		{
			return await (await getOnlineAutoDiscoveryInstance()).DiscoverPrivateChannelSiteCollectionsAsync();
		}

		/// <summary>
		/// The task is already running when passed in. The mapped entries are enumerated once here
		/// to compute DeletedEntriesCount, and again by every later reader.
		/// </summary>
		private async Task<DiscoveredObject<T1, T2>> getObjects<T1, T2>(Task<IEnumerable<T1>> task, Func<IEnumerable<T1>, IEnumerable<T2>> createEntriesFunc, Func<IEnumerable<T2>, int> deletedEntriesFunc)
		{
			IEnumerable<T1> fetched = await task;
			IEnumerable<T2> connectedEntries = createEntriesFunc.Invoke(fetched);
			return new DiscoveredObject<T1, T2>()
			{
				Fetched = fetched,
				ConnectedEntries = connectedEntries,
				DeletedEntriesCount = deletedEntriesFunc.Invoke(connectedEntries)
			};
		}

		/// <summary>
		/// Returns a case-insensitive map from URL to stored row Id for every saved entry.
		/// </summary>
		private async Task<Dictionary<string, int?>> InsertOrUpdateOneDrivesOrPrivateChannels(List<ConnectedSiteCollectionEntry> fetchedSiteCollections, IEnumerable<ConnectedSiteCollectionEntry> siteCollectionsInDatabase)
		{
			// With no stored rows of this type, no GUID lookups happen and every entry is merged
			// on URL.
			if (siteCollectionsInDatabase != null && siteCollectionsInDatabase.Any())
			{
				// A fetched URL missing from the non-Deleted stored URLs means a new site or a
				// changed URL. For each such entry, one lookup at a time, the site GUID is fetched
				// and written onto that same object in fetchedSiteCollections. A failed lookup is
				// swallowed and leaves SiteGuid null, so that entry falls through to the URL
				// merge.
				HashSet<string> siteCollectionUrlLookup = new HashSet<string>(siteCollectionsInDatabase.Where(x => x.State != (int)SiteStateEnum.Deleted).Select(x => x.Url), StringComparer.OrdinalIgnoreCase);
				IEnumerable<ConnectedSiteCollectionEntry> newOrSitesWithChangedUrl = fetchedSiteCollections.Where(entry => !siteCollectionUrlLookup.Contains(entry.Url));
				var autoDiscovery = await getOnlineAutoDiscoveryInstance();
				foreach (ConnectedSiteCollectionEntry entry in newOrSitesWithChangedUrl)
				{
					try
					{
						entry.SiteGuid = await autoDiscovery.GetSiteGuid(entry.Url);
					}
					catch (Exception) { }
				}
			}

			// Entries with a GUID merge on it, so a renamed site updates its existing row. The
			// rest merge on URL.
			List<ConnectedSiteCollectionEntry> idToMergeOnSiteGuid = SqlHelper.InsertOrUpdateConnectedSiteCollections(fetchedSiteCollections.Where(entry => entry.SiteGuid.HasValue));
			List<ConnectedSiteCollectionEntry> idToMergeOnUrl = SqlHelper.InsertOrUpdateConnectedSiteCollectionsMergeOnUrl(fetchedSiteCollections.Where(entry => !entry.SiteGuid.HasValue));

			Dictionary<string, int?> connectedSiteCollections = new Dictionary<string, int?>(StringComparer.OrdinalIgnoreCase);
			// The empty leading list adds nothing, so GUID merge results come before URL merge
			// results.
			foreach (ConnectedSiteCollectionEntry entry in Enumerable.Concat(Enumerable.Concat(new List<ConnectedSiteCollectionEntry>(), idToMergeOnSiteGuid), idToMergeOnUrl))
			{
				// The first Id seen for a URL, ignoring case, wins; later duplicates are only
				// logged.
				if (!connectedSiteCollections.ContainsKey(entry.Url))
				{
					connectedSiteCollections[entry.Url] = entry.Id;
					continue;
				}

				LogManager.WriteWarning($"Duplicate site discovered: ${entry.Url}\nID: ${entry.Id}");
			}
			return connectedSiteCollections;
		}
	}
}
