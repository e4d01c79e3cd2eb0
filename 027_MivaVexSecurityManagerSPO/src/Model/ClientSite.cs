/*
 * Wraps one SharePoint Online site collection behind a CSOM ClientContext. The site is opened
 * either eagerly through Open or lazily on first access to Site or ClientContext, and a URL that
 * resolves to a subsite instead of the collection's root is rejected. Most reads and writes go
 * through the cached RootWeb wrapper and send their own ExecuteQueryCustomMivaVex round trips on
 * the shared context. Tenant-level operations (lock state, sharing, site admins, deletion, hub
 * properties, no-script toggling) open separate contexts on the admin URL derived from the tenant
 * name. The root web, admin flag, current user ID, lock state and storage usage are cached in
 * fields after first use, and Dispose clears the context so the next access reopens it.
 */
using Microsoft.Online.SharePoint.TenantAdministration;
using Microsoft.Online.SharePoint.TenantManagement;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using OfficeDevPnP.Core;
using OfficeDevPnP.Core.Extensions;
using OfficeDevPnP.Core.Utilities;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Text.RegularExpressions;
using ClientContextExtensions = Microsoft.SharePoint.Client.ClientContextExtensions;
using WebExtensions = Microsoft.SharePoint.Client.WebExtensions;

namespace MivaVex.SecurityManager.SPO.Model
{
	public partial class ClientSite : IDisposable
	{
		/// <summary>
		/// The URL exactly as passed to the constructor. The tenant name, the admin URL and every
		/// tenant-level call are derived from it.
		/// </summary>
		private readonly string _url;
		private readonly string _tenantName;
		/// <summary>
		/// Set together with _clientContext, either by the eager constructor or by initialize().
		/// When either one is null, the Site and ClientContext getters trigger a reload.
		/// </summary>
		private Site _site;
		private ClientContext _clientContext;

		/// <summary>
		/// Convenience overload that unpacks the init data. It behaves exactly like the full Open
		/// overload, including lazy opening.
		/// </summary>
		public static ClientSite Open(IClientSiteInitData info,
			IPointAuthenticationContext authenticationContext,
			bool lazyOpen = false)
		{
			return Open(info.TenantId, info.Url, authenticationContext, info.SiteType, lazyOpen, info.ConnectedScDbId);
		}

		/// <summary>
		/// Opens a <see cref="ClientSite"/> with the specified URL using the specified authentication information.
		/// </summary>
		/// <param name="siteUrl">URL of the site to be opened.</param>
		/// <param name="pointAuthenticationContext">The authentication information to use when opening the site.</param>
		/// <param name="siteType">Type of the SPO site.</param>
		/// <param name="lazyOpen">Whether to perform lazy opening of the <see cref="ClientSite"/>.</param>
		/// <param name="connectedScDbId">ID of the corresponding <see cref="ClientSite"/> in the ScDb database</param>
		/// <returns>The opened <see cref="ClientSite"/>.</returns>
		public static ClientSite Open(Guid tenantId, string siteUrl,
			IPointAuthenticationContext pointAuthenticationContext,
			SiteTypeEnum siteType,
			bool lazyOpen = false,
			int connectedScDbId = 0)
		{

			// In lazy mode no network call is made here. The site is loaded, and its URL
			// validated, the first time Site or ClientContext is read.
			if (lazyOpen)
			{
				return new ClientSite(tenantId, siteUrl, pointAuthenticationContext, siteType, connectedScDbId);
			}

			var clientContext = SPOClientContextFactory.Instance.Create(siteUrl, pointAuthenticationContext);
			var site = clientContext.Site;

			try
			{
				// The site properties and the owner, with its AAD data, are queued together so
				// that one round trip loads both.
				clientContext.Load(site, GetIncludeExpression());
				clientContext.Load(site.Owner, ClientUser.GetIncludeExpressionWithAad());
				clientContext.ExecuteQueryCustomMivaVex();
			}
			catch (WebException ex)
			{
				// Each connection, sign-in and permission failure is wrapped in a ClientException
				// with a readable message. Any other exception propagates unchanged.
				throw new ClientException(ex);
			}
			catch (CsomSigninException ex)
			{
				throw new ClientException("Invalid username or password!", ex);
			}
			catch (CsomServerConnectionException ex)
			{
				throw new ClientException("Error connecting to host server.", ex);
			}
			catch (UnauthorizedAccessException ex)
			{
				throw new ClientException("Access is denied. Please verify that you have sufficient permissions to access this site.", ex);
			}
			catch (Exception)
			{
				throw;
			}

			// The constructor compares the loaded site URL with the context URL. Opening a subsite
			// URL such as .../sites/hr/sub resolves Site.Url to .../sites/hr, so the call throws
			// InvalidClientSiteCollectionException.
			return new ClientSite(tenantId, siteUrl, clientContext, pointAuthenticationContext, siteType, connectedScDbId);
		}

		/// <summary>
		/// Probes one candidate URL. It returns true when the site URL can be read, or when the
		/// server answers 403. It returns false for other WebExceptions so that the caller shortens
		/// the path, and any other exception type propagates to the caller.
		/// </summary>
		private static bool tryGetSiteCollectionFromUrl(string pageUrl,
			IPointAuthenticationContext pointAuthenticationContext,
			out string siteCollectionUrl)
		{
			// The out value is the loaded site URL, or on a 403 the probed path itself.
			siteCollectionUrl = null;
			try
			{
				using (var clientContext = SPOClientContextFactory.Instance.Create(pageUrl, pointAuthenticationContext))
				{
					// Only Url is requested, so the probe costs one small round trip per candidate
					// path.
					clientContext.Load(clientContext.Site, x => x.Url);
					clientContext.ExecuteQueryCustomMivaVex();
					siteCollectionUrl = clientContext.Site.Url;
				}

				return true;
			}
			catch (WebException ex) when (((HttpWebResponse)ex.Response).StatusCode == HttpStatusCode.Forbidden)
			{
				// When the InvalidClientQueryException due to insufficient permissions while trying to read client.Site.Url
				// property that means the plitted path portion is a site collection url, since only site admins are able 
				// to read that property. 

				//This does still not tell if there are unique permissions on any web of the site collection.
				//However, since this is a scenario of a Site Admin trying to grant permissions,
				//Site Admin already has permissions to everything in the site collection.
				//So one does not have to check for unique permissions on any web in this site collection.

				siteCollectionUrl = pageUrl;
				return true;
			}
			catch (WebException)
			{
				// Rest of the exceptions are not handled as they are either unexpected or not in our interest.
				return false;
			}

		}

		public static string GetSiteCollectionUrlFromPageUrl(string pageUrl,
			ClientObjectModelVersionEnum version,
			IPointAuthenticationContext pointAuthenticationContext)
		{
			Uri oSite = new Uri(pageUrl);

			var tenantPath = oSite.Scheme + Uri.SchemeDelimiter + oSite.Authority;
			var path = oSite.Scheme + Uri.SchemeDelimiter + oSite.Authority + oSite.AbsolutePath;

			// The trailing slash is trimmed so that LastIndexOf('/') finds the separator before
			// the last real segment, not an empty one.
			path = path.TrimEnd('/');
			string siteCollectionUrl;
			while (!tryGetSiteCollectionFromUrl(path, pointAuthenticationContext, out siteCollectionUrl))
			{
				//Now I need to cut off the last part from the url and check if it is a sitecollectioncheck the url is valid. Most complex artefact is a site on managed path therefore trim the url
				//off the last directory name
				int index = path.LastIndexOf('/');

				// The loop stops at the tenant root. If no probe ever succeeded by then, null is
				// returned.
				if (index < 0 || path.CompareUrls(tenantPath))
				{
					// Cannot see this case, but put it just to ensure the while does not turn into infinite loop.
					break;
				}
				path = path.Substring(0, index);
			}

			return siteCollectionUrl;
		}

		/// <summary>
		/// Constructor that allows opening a SecurableObject using a specified SiteContext.
		/// It is internal because it should only be called from this assembly
		/// </summary>
		/// <param name="context">The site context that should be used</param>
		/// <param name="pointAuthenticationContext">The authentication information to use when opening the site.</param>
		/// <param name="siteType">Type of the SPO site.</param>
		/// <param name="connectedScDbId"></param>
		/// <param name="allowSubsiteInstantiatedContext">
		/// Determines whether the provided <paramref name="context"/> is allowed to instantiate a <see cref="Site"/> object ot the site that is
		/// not the top level web of the site collection.
		/// </param>
		private ClientSite(Guid tenantId, string siteUrl, ClientContext context, IPointAuthenticationContext pointAuthenticationContext, SiteTypeEnum siteType, int connectedScDbId = 0, bool allowSubsiteInstantiatedContext = false) : this(tenantId, siteUrl, pointAuthenticationContext, siteType, connectedScDbId)
		{
			// The passed context is stored as-is. This instance now owns it and disposes it in
			// Dispose.
			_clientContext = context;
			if (_clientContext != null)
				_site = _clientContext.Site;

			// Compares the URLs after URL-decoding, trimming the trailing slash and ignoring case,
			// so "/sites/HR/" and "/sites/hr" count as equal. Only the
			// allowSubsiteInstantiatedContext flag skips the check.
			if (!allowSubsiteInstantiatedContext && string.Compare(WebUtility.UrlDecode(_site.Url).TrimEnd('/'), WebUtility.UrlDecode(context.Url).TrimEnd('/'), true) != 0)
			{
				throw new InvalidClientSiteCollectionException(context.Url);
			}
		}

		/// <summary>
		/// The base constructor only stores identifiers and never contacts the server. Lazy Open
		/// uses it directly.
		/// </summary>
		private ClientSite(Guid tenantId, string siteUrl, IPointAuthenticationContext pointAuthenticationContext, SiteTypeEnum siteType, int connectedScDbId)
		{
			TenantId = tenantId;
			_url = siteUrl;
			Match m = Regex.Match(_url, @"https:\/\/(.*)-my\.sharepoint|https:\/\/(.*)\.sharepoint");
			_tenantName = m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value;
			PointAuthenticationContext = pointAuthenticationContext;
			SiteType = siteType;
			ConnectedScDbId = connectedScDbId;
		}

		/// <summary>
		/// Reading this loads RootWeb if it is not already cached.
		/// </summary>
		public IEnumerable<ClientUser> ExternalUsers => RootWeb.ExternalUsers;

		#region Properties

		/// <summary>
		/// Lazy accessor. If the context or the site is missing, for example after lazy Open or
		/// Dispose, it builds a new context and reloads the site first.
		/// </summary>
		internal Site Site
		{
			get
			{
				if (_clientContext == null || _site == null)
				{
					initialize();
				}
				return _site;
			}
		}

		public ClientContext ClientContext
		{
			get
			{
				if (_clientContext == null || _site == null)
				{
					initialize();
				}
				return _clientContext;
			}
		}

		public IPointAuthenticationContext PointAuthenticationContext { get; }

		/// <summary>
		/// Creates a new context from the stored URL and loads the same site and owner set as the
		/// eager Open path, in one round trip. It then applies the same subsite check, using _url
		/// as the expected URL.
		/// </summary>
		private void initialize()
		{
			_clientContext = SPOClientContextFactory.Instance.Create(_url, PointAuthenticationContext);
			_site = _clientContext.Site;
			_clientContext.Load(_site, GetIncludeExpression());
			_clientContext.Load(_site.Owner, ClientUser.GetIncludeExpressionWithAad());
			_clientContext.ExecuteQueryCustomMivaVex();

			if (string.Compare(WebUtility.UrlDecode(_site.Url).TrimEnd('/'), WebUtility.UrlDecode(_url).TrimEnd('/'), true) != 0)
			{
				throw new InvalidClientSiteCollectionException(_url);
			}
		}

		public SiteTypeEnum SiteType { get; }

		/// <summary>
		/// RoleDefinitions are only included in the RootWeb load outside the Structure load
		/// profile.
		/// </summary>
		public List<SPDocKitRoleDefinition> PermissionLevels => RootWeb.RoleDefinitions.ToList();

		public int ConnectedScDbId { get; set; }

		/// <summary>
		/// Reading any Site-backed property such as this one can trigger initialize() on a lazily
		/// opened instance.
		/// </summary>
		public Guid ID => Site.Id;

		public string Url
		{
			get
			{
				// Falls back to the loaded site URL only when no URL was stored. The result always
				// ends with "/".
				var url = _url ?? Site.Url;

				if (!url.EndsWith("/"))
				{
					url += "/";
				}

				return url;
			}
		}

		/// <summary>
		/// HubSiteId and IsHubSite are part of the minimal include set, so they are available under
		/// every load profile.
		/// </summary>
		public Guid? HubSiteId => Site.HubSiteId;

		public bool IsHubSite => Site.IsHubSite;

		/// <summary>
		/// -1 means "not known yet". NumberOfWebs then counts by enumerating all webs.
		/// </summary>
		private int _numberOfWebs = -1;
		/// <summary>
		/// -1 means "not fetched yet". After a fetch attempt the field holds the byte count, or
		/// null if loading failed, and that result is returned from then on without retrying.
		/// </summary>
		private long? _storageUsedBytes = -1;

		public string ServerRelativeUrl
		{
			get
			{
				if (_url == null)
				{
					return Site.ServerRelativeUrl;
				}

				var uri = _url;
				var slash = uri.IndexOf("/", 9); //9 is index of third "/" in https://domain.xxx
				var relativeUrl = ""; //empty string for root web
				if (slash == -1)
					relativeUrl = "/";
				else
					relativeUrl = uri.Substring(slash, uri.Length - slash);

				// For a OneDrive host whose relative part is just "/", the full stored URL is
				// returned instead of "/".
				if (relativeUrl == "/" && _url.Contains("-my.sharepoint"))
				{
					relativeUrl = _url;
				}
				return relativeUrl;
			}
		}

		public bool AllowDesigner => Site.AllowDesigner;

		public bool AllowRevertFromTemplate => Site.AllowRevertFromTemplate;

		public bool AllowMasterPageEditing => Site.AllowMasterPageEditing;

		public bool ShowUrlStructure => Site.ShowUrlStructure;

		public ClientUser PrimaryAdministrator
		{
			get
			{
				// The owner is normally loaded together with the site. It is loaded again only
				// when that property is not instantiated on the Site object.
				if (!Site.IsObjectPropertyInstantiated("Owner"))
				{
					_clientContext.Load(_site.Owner, ClientUser.GetIncludeExpressionWithAad());
					_clientContext.ExecuteQueryCustomMivaVex();
				}
				return new ClientUser(Site.Owner, ClientContext);
			}
		}

		public ClientUser SecondaryAdministrator => null;

		private ClientWeb _rootWeb;

		/// <summary>
		/// Loaded once and then cached until Dispose. Subsites with unique permissions get the full
		/// include set, except in OneDrive collections.
		/// </summary>
		public ClientWeb RootWeb
		{
			get
			{
				if (_rootWeb != null)
				{
					return _rootWeb;
				}

				var includeExpressions = new List<Expression<Func<Web, object>>>();
				includeExpressions.AddRange(ClientWeb.GetIncludeExpression(SiteType != SiteTypeEnum.OneDrive));

				// Role definitions and site groups are skipped under the Structure profile.
				// Members that depend on them, such as PermissionLevels and DoesPermissionExists,
				// then see whatever ClientWeb exposes without them.
				if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
				{
					includeExpressions.Add(web => web.RoleDefinitions);
				}

				ClientContext.Load(Site.RootWeb, includeExpressions.ToArray());
				ClientContext.ExecuteQueryCustomMivaVex();

				if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
				{
					// Site groups are loaded in a separate step after the root web query has
					// executed.
					loadRootWebSiteGroups(Site.RootWeb);
				}

				_rootWeb = new ClientWeb(this, Site.RootWeb, null, ClientContext);
				return _rootWeb;
			}
		}

		public string TenantName => _tenantName;

		public Guid RelatedGroupId
		{
			get
			{
				return this.Site.RelatedGroupId;
			}
		}

		public int NumberOfWebs
		{
			get
			{
				// When the count is unknown, it is computed by enumerating AllWebs. That walk
				// issues one server query for each web in the collection.
				return _numberOfWebs != -1 ? _numberOfWebs : AllWebs.Count();
			}
		}

		public IEnumerable<ClientWeb> AllWebs
		{
			get
			{
				// Reading RootWeb here also loads and caches it, which is why _rootWeb can be used
				// directly on the next line.
				if (RootWeb != null)
				{
					foreach (ClientWeb world in getAllWebs(_rootWeb.Web, null))
					{
						yield return world;
					}
				}
				else
				{
					yield break;
				}
			}
		}

		/// <summary>
		/// Depth-first and lazy. The current web is yielded before its children are queried, so
		/// each level's round trip happens only when enumeration reaches it. Each yielded wrapper
		/// carries its parent web's ID, which is null for the root.
		/// </summary>
		private IEnumerable<ClientWeb> getAllWebs(Web currentWeb, Guid? parentWebID)
		{
			yield return new ClientWeb(this, currentWeb, parentWebID, this.ClientContext);
			var clientWebExpression = ClientWeb.GetIncludeExpression(SiteType != SiteTypeEnum.OneDrive);
			var clientWebExpressionWebWithoutUniquePermissions = ClientWeb.GetIncludeExpression(false);

			// Subwebs are split by HasUniqueRoleAssignments so that webs which inherit permissions
			// load the lighter include set. The two queries are then sent together in one execute.
			var websWithUniquePermissions = currentWeb.Webs.Where(x => x.HasUniqueRoleAssignments).Include(clientWebExpression);
			var websWithoutUniquePermissions = currentWeb.Webs.Where(x => x.HasUniqueRoleAssignments == false).Include(clientWebExpressionWebWithoutUniquePermissions);

			var subWebsWithUniquePermissions = ClientContext.LoadQuery(websWithUniquePermissions);
			var subWebsWithoutUniquePermissions = ClientContext.LoadQuery(websWithoutUniquePermissions);
			var allSubWebs = subWebsWithUniquePermissions.Union(subWebsWithoutUniquePermissions);

			ClientContext.ExecuteQueryCustomMivaVex();

			foreach (var subWeb in allSubWebs)
			{
				foreach (ClientWeb artifact in getAllWebs(subWeb, currentWeb.Id))
				{
					yield return artifact;
				}
			}
		}
		#endregion
		#region  ISecurableObject implementation
		/// <summary>
		/// Reading RootWeb first guarantees that _site and _clientContext are initialized before
		/// they are used directly. The final execute sends the owner assignment together with the
		/// owner reload.
		/// </summary>
		public void SetPrimaryAdministrator(string loginName)
		{
			var newPrimaryAdmin = RootWeb.EnsureUser(loginName);
			_site.Owner = newPrimaryAdmin.User;
			_clientContext.Load(_site.Owner, ClientUser.GetIncludeExpression());
			_clientContext.ExecuteQueryCustomMivaVex();
		}

		public IEnumerable<ClientSiteSolution> SiteSolutions
		{
			get
			{
				CamlQuery camlQuery = CamlQuery.CreateAllItemsQuery();
				// Every item in that catalog of the root web is read in a single query.
				ListItemCollection items = Site.RootWeb.GetCatalog(121).GetItems(camlQuery);

				_clientContext.Load(items);
				_clientContext.ExecuteQueryCustomMivaVex();
				var clientSiteSolutions = new List<ClientSiteSolution>();
				if (items.Any())
				{
					foreach (var item in items)
					{
						var isActive = false;
						var solutionId = Guid.Empty;

						// An unparsable SolutionId is swallowed, which leaves Guid.Empty, and the
						// item is then skipped by the next check.
						try
						{
							var itemSolId = item["SolutionId"];

							if (itemSolId is Guid)
							{
								solutionId = (Guid)itemSolId;
							}
							else if (itemSolId is string)
							{
								solutionId = Guid.Parse((string)itemSolId);
							}

						}
						catch { }
						if (solutionId == Guid.Empty) { continue; }

						var status = (FieldLookupValue)item["Status"];

						// A solution counts as active when the Status lookup text contains "1".
						// Otherwise it is reported as "Deactivated".
						if (status != null && status.LookupValue.Contains("1"))
						{
							isActive = true;
						}

						var containsFeatures = false;
						// Only the first MetaInfo line mentioning SolutionHasAssemblies decides
						// the flag: it is true when that line also contains "1". The loop stops at
						// that line either way.
						foreach (var metaInfo in ((string)item["MetaInfo"]).Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
						{
							if (metaInfo.Contains("SolutionHasAssemblies"))
							{
								if (!metaInfo.Contains("1")) { break; }
								containsFeatures = true;
								break;
							}
						}
						clientSiteSolutions.Add(new ClientSiteSolution()
						{
							Name = (string)item["FileLeafRef"],
							HasAssemblies = containsFeatures,
							Id = solutionId,
							Status = isActive ? "Activated" : "Deactivated"
						});
					}
				}

				return clientSiteSolutions;
			}
		}

		/// <summary>
		/// Releases all resources used by this <see cref="ClientSite"/>.
		/// </summary>
		public void Dispose()
		{
			// The root web wrapper is released first, then the context. After that, any Site or
			// ClientContext access reopens a fresh context through initialize().
			if (_rootWeb != null)
			{
				_rootWeb.Dispose();
				_rootWeb = null;
			}

			if (_clientContext != null)
			{
				_clientContext.Dispose();
				_clientContext = null;
			}

			_site = null;
		}

		/// <summary>
		/// The order of checks is: look up an existing group, resolve the owner, reject duplicates,
		/// create the group, and finally assign the owner in a second round trip. The group must
		/// exist on the server before its Owner can be set and updated.
		/// </summary>
		public void AddGroup(string groupName, SPDocKitUserInfo owner, string description)
		{
			Microsoft.SharePoint.Client.Group existingGroup = null;

			try
			{
				// A failed lookup, for example when no group with this name exists, is treated as
				// "no existing group".
				existingGroup = Site.RootWeb.SiteGroups.GetByName(groupName);
				_clientContext.ExecuteQueryCustomMivaVex();
			}
			catch (Exception)
			{
				existingGroup = null;
			}

			Principal ownerPrincipal;
			if (owner.Type == PrincipalTypeEnum.SPGroup)
			{
				try
				{
					// The owner group lookup is only queued here. It is sent to the server
					// together with the group creation query further down.
					ownerPrincipal = Site.RootWeb.SiteGroups.GetByName(owner.Identifier);
				}
				catch (Exception ex)
				{
					//could happen if the group has been deleted from sharepoint without us knowing
					LogManager.WriteException(ex);
					throw new GroupOwnerNotFoundException();
				}
			}
			else
			{
				// User owners are resolved through the root web's EnsureUser.
				ownerPrincipal = Site.RootWeb.EnsureUser(owner.Identifier);
			}

			if (existingGroup != null && existingGroup.ServerObjectIsNull != null)
			{
				throw new GroupAlreadyExistsException();
			}

			if (ownerPrincipal == null)
			{
				throw new GroupOwnerNotFoundException();
			}

			var groupCreationInfo = new GroupCreationInformation();
			groupCreationInfo.Title = groupName;
			groupCreationInfo.Description = description;
			// The new group is created in the root web's site groups and loaded with the standard
			// group include set.
			var group = Site.RootWeb.SiteGroups.Add(groupCreationInfo);
			ClientContext.Load(group, ClientGroup.IncludeExpression);
			ClientContext.ExecuteQueryCustomMivaVex();

			group.Owner = ownerPrincipal;
			group.Update();
			ClientContext.ExecuteQueryCustomMivaVex();
		}

		/// <summary>
		/// ClientContext.Web is the root web here, because both the constructor and initialize()
		/// require the context URL to match the site collection URL.
		/// </summary>
		public ClientGroup GetSiteGroup(string name, bool fullProperties = false)
		{
			var groupLoadExpressions = fullProperties ? ClientGroup.FullIncludeExpression : ClientGroup.IncludeExpression;
			var group = ClientContext.Web.SiteGroups.GetByName(name);
			ClientContext.Load(group, groupLoadExpressions);
			ClientContext.ExecuteQueryCustomMivaVex();
			return new ClientGroup(group, ClientContext);
		}

		public void AddGroupPermissions(ClientGroup group, long basePermissionsFlag, string permissionName)
		{
			RootWeb.AddGroupPermissions(group, basePermissionsFlag, permissionName);
		}

		/// <summary>
		/// Both checks must hold: the base permission flag must match exactly, and the names must
		/// match after trimming, ignoring case.
		/// </summary>
		public bool DoesPermissionExists(long permissionFlag, string permissionName)
		{
			foreach (var rd in RootWeb.RoleDefinitions)
			{
				//Permission levels are the name of the RoleDefinition
				if (rd.BasePermissionsId == permissionFlag && rd.Name.Trim().Equals(permissionName.Trim(), StringComparison.OrdinalIgnoreCase))
					return true;
			}
			return false;
		}

		public void RemoveUser(int principalId)
		{
			try
			{
				ClientContext.Web.SiteUsers.RemoveById(principalId);
				ClientContext.ExecuteQueryCustomMivaVex();
			}
			catch (Exception e)
			{
				// The server's message text is the only signal used to map a refused owner removal
				// to CannotDeleteOwnerException. Every other error is rethrown as-is.
				if (e.Message.Contains("cannot delete the owners"))
				{
					throw new ClientSite.CannotDeleteOwnerException();
				}
				throw;
			}
		}

		public void RemoveUser(ClientUser user)
		{
			RemoveUser(user.ID);
		}

		public void RemoveGroup(int groupId)
		{
			ClientContext.Web.SiteGroups.RemoveById(groupId);
			ClientContext.ExecuteQueryCustomMivaVex();
		}

		public void RemoveGroup(ClientGroup group)
		{
			ClientContext.Web.SiteGroups.Remove(group.Group);
			ClientContext.ExecuteQueryCustomMivaVex();
		}

		public void RemoveGroup(string groupName)
		{
			ClientContext.Web.SiteGroups.RemoveByLoginName(groupName);
			ClientContext.ExecuteQueryCustomMivaVex();
		}

		public ClientUser GetUserById(int userId)
		{
			var user = ClientContext.Web.GetUserById(userId);
			ClientContext.Load(user, ClientUser.GetIncludeExpression());
			ClientContext.ExecuteQueryCustomMivaVex();

			return new ClientUser(user, ClientContext);
		}

		/// <summary>
		/// This method executes no query after Update, so the admin flag reaches the server only
		/// with a later execute on the same context.
		/// </summary>
		public void AddToAdministratorGroup(string loginName)
		{
			var user = RootWeb.EnsureUser(loginName);
			user.IsSiteAdmin = true;
			user.Update();
		}

		/// <summary>
		/// On a site where the current user lacks AddAndCustomizePages, the tenant admin API turns
		/// the no-script setting off before writing and switches it back on in a finally block. The
		/// switch-back runs even if the write fails. Otherwise each key is written and executed
		/// separately.
		/// </summary>
		public void AddOrUpdatePropertyBag(Dictionary<string, string> propertyBags)
		{
			/*
			 Safe code: Wrapped want to be sure if we are gonna error if it's unlocked 
			 for some reason
			 Problem: Group connected sites are always locked. We have methods to unlock 
			 every single web but a group only needs to be unlocked once.
			*/
			if (IsNoScriptSite(this.RootWeb.Web))
			{
				// An app-only back-end context for the tenant is used for the toggle, instead of
				// the site's own authentication context.
				var tenantAuthenticationContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(PointAuthenticationContext.TenantGuid);
				using (var tenantAdminClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, tenantAuthenticationContext))
				{
					var tenant = new Tenant(tenantAdminClientContext);
					tenant.SetSiteProperties(_url, noScriptSite: false);
					tenantAdminClientContext.ExecuteQueryCustomMivaVex();

					try
					{
						foreach (var bag in propertyBags)
						{
							RootWeb.Web.AllProperties[bag.Key] = bag.Value;
						}
						RootWeb.Web.Update();
						ClientContext.ExecuteQueryCustomMivaVex();
					}
					finally
					{
						tenant.SetSiteProperties(_url, noScriptSite: true);
						tenantAdminClientContext.ExecuteQueryCustomMivaVex();

					}
				}
			}
			else
			{
				foreach (var bag in propertyBags)
				{
					RootWeb.Web.AllProperties[bag.Key] = bag.Value;
					RootWeb.Web.Update();
					ClientContext.ExecuteQueryCustomMivaVex();
				}
			}


		}

		public string GetPropertyBagValue(string key)
		{
			return WebExtensions.GetPropertyBagValueString(RootWeb.Web, key, null);
		}

		/// <summary>
		/// Follows the same pattern as AddOrUpdatePropertyBag: the no-script setting is lifted and
		/// restored when the user lacks AddAndCustomizePages. All removals are sent in one update.
		/// </summary>
		public void RemovePropertyBagValues(string[] propertyBagKeys)
		{
			/*
			 Safe code: Wrapped want to be sure if we are gonna error if it's unlocked 
			 for some reason
			 Problem: Group connected sites are always locked. We have methods to unlock 
			 every single web but a group only needs to be unlocked once.
			*/
			if (IsNoScriptSite(this.RootWeb.Web))
			{
				var tenantAuthenticationContext = PointAuthenticationManager.Instance.CreateBackEndAppOnlyAuthenticationContext(PointAuthenticationContext.TenantGuid);
				using (var tenantAdminClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, tenantAuthenticationContext))
				{
					var tenant = new Tenant(tenantAdminClientContext);
					tenant.SetSiteProperties(_url, noScriptSite: false);
					tenantAdminClientContext.ExecuteQueryCustomMivaVex();

					try
					{
						foreach (var propertyBagName in propertyBagKeys)
						{
							WebExtensions.RemovePropertyBagValue(RootWeb.Web, propertyBagName);
						}
						RootWeb.Web.Update();
						ClientContext.ExecuteQueryCustomMivaVex();
					}
					finally
					{
						tenant.SetSiteProperties(_url, noScriptSite: true);
						tenantAdminClientContext.ExecuteQueryCustomMivaVex();
					}
				}
			}
			else
			{
				foreach (var propertyBagName in propertyBagKeys)
				{
					WebExtensions.RemovePropertyBagValue(RootWeb.Web, propertyBagName);
				}
				RootWeb.Web.Update();
				ClientContext.ExecuteQueryCustomMivaVex();
			}
		}

		/// <summary>
		/// EnsureProperties loads the template and the effective permissions only if they are
		/// missing. The result depends solely on whether the current user has AddAndCustomizePages
		/// on this web.
		/// </summary>
		public static bool IsNoScriptSite(Web web)
		{
			web.EnsureProperties(w => w.WebTemplate, w => w.EffectiveBasePermissions);
			if (!(web.EffectiveBasePermissions.Has(PermissionKind.AddAndCustomizePages)))
			{
				return true;
			}
			return false;
		}

		public void RemoveFromSiteAdministratorGroup(string loginName)
		{
			// The owner login comparison is exact and case-sensitive. A different casing falls
			// through to EnsureUser.
			if (Site.Owner.LoginName.Equals(loginName)) throw new ClientSite.CannotDeleteOwnerException();
			var user = RootWeb.EnsureUser(loginName);
			user.IsSiteAdmin = false;
			user.Update();
		}

		#endregion

		#region ISPObject Members

		public ClientObjectIdentity ObjectIdentity
		{
			get
			{
				// The site collection ID slot and the site URL both carry the slash-terminated
				// Url.
				return new ClientObjectIdentity
				{
					ObjectType = SharePointObjectTypeEnum.Web,
					SiteCollectionSpId = Url,
					SiteUrl = Url,
					TenantId = TenantId
				};
			}
		}
		#endregion


		/// <summary>
		/// Null means "not checked yet". Both admin-check methods and the admin grant/removal
		/// methods write this field.
		/// </summary>
		private bool? _isCurrentUserSiteAdmin;
		private int? _currentUserID;
		private ClientObjectCache _clientObjectCache;

		/// <summary>
		/// The result is cached after the first call. Any failure caches false, and later calls
		/// return that cached value without querying again.
		/// </summary>
		public bool IsCurrentUserSiteAdmin()
		{
			try
			{
				if (_isCurrentUserSiteAdmin == null)
				{
					ClientContext.Load(
						ClientContext.Web.CurrentUser,
						x => x.AadObjectId,
						x => x.LoginName,
						x => x.IsSiteAdmin,
						x => x.Id);
					ClientContext.ExecuteQueryCustomMivaVex();
					_isCurrentUserSiteAdmin = ClientContext.Web.CurrentUser.IsSiteAdmin;
					_currentUserID = ClientContext.Web.CurrentUser.Id;
				}
			}
			catch (Exception)
			{
				_isCurrentUserSiteAdmin = false;
			}

			return _isCurrentUserSiteAdmin.Value;
		}

		/// <summary>
		/// Holds the last state applied through SetSiteLockState. GetSiteLockState returns it
		/// without querying the tenant.
		/// </summary>
		private SiteLockState? _siteLockState;

		/// <summary>
		/// While the check runs, the site is unlocked and the previous lock state is restored in a
		/// finally block. A restore failure is only logged. If reading the previous state fails, no
		/// unlock or restore happens and false is cached.
		/// </summary>
		public bool IsCurrentUserSiteAdminForLockedSite(IPointAuthenticationContext context = null)
		{
			SiteLockState? stateToRestore = null;
			try
			{
				if (_isCurrentUserSiteAdmin == null)
				{
					stateToRestore = GetSiteLockState(context);
					SetSiteLockState(SiteLockState.Unlock, context);
					ClientContext.Load(
						ClientContext.Web.CurrentUser,
						x => x.AadObjectId,
						x => x.LoginName,
						x => x.IsSiteAdmin,
						x => x.Id);
					ClientContext.ExecuteQueryCustomMivaVex();
					_isCurrentUserSiteAdmin = ClientContext.Web.CurrentUser.IsSiteAdmin;
					_currentUserID = ClientContext.Web.CurrentUser.Id;
				}
			}
			catch (Exception)
			{
				_isCurrentUserSiteAdmin = false;
			}
			finally
			{
				if (stateToRestore != null)
				{
					try
					{
						SetSiteLockState(stateToRestore.Value, context);
					}
					catch (Exception ex)
					{
						LogManager.WriteException(ex, $"Error while trying to restore the site state back to {stateToRestore.Value}.", false);
					}

				}
			}

			return _isCurrentUserSiteAdmin.Value;
		}

		private string _adminUrl => $"https://{_tenantName}-admin.sharepoint.com";

		/// <summary>
		/// Uses the ID cached by the admin checks when present. Otherwise it loads only the current
		/// user's Id.
		/// </summary>
		public int? CurrentUserID
		{
			get
			{
				if (_currentUserID == null)
				{
					ClientContext.Load(
						ClientContext.Web.CurrentUser,
						x => x.Id);

					ClientContext.ExecuteQueryCustomMivaVex();

					_currentUserID = ClientContext.Web.CurrentUser.Id;
				}

				return _currentUserID;
			}
		}

		/// <summary>
		/// AuditFlags is not in GetIncludeExpression, so this reads false unless the flags were
		/// loaded on this Site object elsewhere.
		/// </summary>
		public bool IsSecurityAuditEnabled => Site.Audit != null
		                                           && Site.Audit.IsPropertyAvailable("AuditFlags")
		                                           && Site.Audit.AuditFlags.HasFlag(AuditMaskType.SecurityChange);

		/// <summary>
		/// GroupId is only loaded outside the Structure profile.
		/// </summary>
		public bool IsGroupConnected => Site.GroupId != default(Guid);

		public Guid GroupId => Site.GroupId;

		/// <summary>
		/// Gets the storage used by the site collection, in bytes.
		/// When not available, null value is returned.
		/// </summary>
		public long? StorageUsedBytes
		{
			get
			{
				if (_storageUsedBytes != -1)
				{
					return _storageUsedBytes;
				}

				try
				{
					// Usage is normally loaded with the site. The extra round trip is only made
					// when it is missing.
					if (Site.IsPropertyAvailable("Usage") == false)
					{
						_clientContext.Load(_site, x => x.Usage);
						_clientContext.ExecuteQueryCustomMivaVex();
					}

					_storageUsedBytes = Site.Usage.Storage;

				}
				catch (Exception ex)
				{
					// A failure is logged and cached as null, so the property reports "not
					// available" from then on.
					LogManager.WriteException(ex);
					_storageUsedBytes = null;
				}

				return _storageUsedBytes;
			}
		}

		public HubSiteProperties GetHubSitePropertiesById(Guid hubSiteId)
		{
			// The tenant context uses this site's own authentication context, so the caller needs
			// tenant admin rights for the hub lookup.
			var tenantContext = (ClientRuntimeContext)SPOClientContextFactory.Instance.Create(_adminUrl, PointAuthenticationContext);
			var tenant = new Tenant(tenantContext);

			var hubSiteProperties = tenant.GetHubSitePropertiesById(hubSiteId);
			tenantContext.Load(hubSiteProperties);
			tenantContext.ExecuteQueryCustomMivaVex();

			return hubSiteProperties;
		}

		public Guid TenantId { get; set; }

		/// <summary>
		/// Always requests ID, URLs and hub data. Sharing flags, group IDs, lock and read-only
		/// state, usage and related group are added only outside the Structure profile, so
		/// properties that read them need a full profile load.
		/// </summary>
		public static Expression<Func<Site, object>>[] GetIncludeExpression()
		{
			var includeExpressions = new List<Expression<Func<Site, object>>>();

			includeExpressions.Add(x => x.Id);
			includeExpressions.Add(x => x.Url);
			includeExpressions.Add(x => x.ServerRelativeUrl);
			includeExpressions.Add(x => x.HubSiteId);
			includeExpressions.Add(x => x.IsHubSite);

			if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
			{
				includeExpressions.Add(x => x.ShareByEmailEnabled);
				includeExpressions.Add(x => x.ShareByLinkEnabled);
				includeExpressions.Add(x => x.GroupId);
				includeExpressions.Add(x => x.CompatibilityLevel);
				includeExpressions.Add(x => x.LockIssue);
				includeExpressions.Add(x => x.ReadOnly);
				includeExpressions.Add(x => x.AllowSelfServiceUpgrade);
				includeExpressions.Add(x => x.Usage);
				includeExpressions.Add(x => x.RelatedGroupId);
			}

			return includeExpressions.ToArray();
		}

		public bool AnonymousLinkSharingStatus => this.Site.ShareByLinkEnabled;

		public bool IsOneDriveSiteCollection => SiteType == SiteTypeEnum.OneDrive;

		public override string ToString()
		{
			return _url;
		}

		/// <summary>
		/// Gets the cache object which is used to store cached peristent users
		/// </summary>
		/// <returns></returns>
		public ClientObjectCache GetClientObjectCache()
		{
			// Created on first request with RootWeb, which loads the root web if it is not already
			// cached.
			if (_clientObjectCache == null)
				_clientObjectCache = new ClientObjectCache(RootWeb);
			return _clientObjectCache;
		}

		/// <summary>
		/// When no context is supplied, the site's own authentication context is used. The wait
		/// flag is passed straight to the tenant call, and the new state is cached only after the
		/// execute succeeds.
		/// </summary>
		public void SetSiteLockState(SiteLockState lockState, IPointAuthenticationContext pointAuthenticationContext = null, bool wait = true)
		{
			if (pointAuthenticationContext == null)
			{
				pointAuthenticationContext = PointAuthenticationContext;
			}

			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, pointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			tenant.SetSiteLockState(_url, lockState, wait);
			tenant.Context.ExecuteQueryCustomMivaVex();

			_siteLockState = lockState;
		}

		public void SetSiteSharingSettings(ExternalSharingCapabilityEnum sharingCapability)
		{
			// The sharing value is cast by its underlying number, so ExternalSharingCapabilityEnum
			// members must share numeric values with SharingCapabilities.
			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _clientContext, PointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			tenant.SetSiteProperties(_url, sharingCapability: (SharingCapabilities)sharingCapability);
			tenant.Context.ExecuteQueryCustomMivaVex();
		}

		public SiteLockState GetSiteLockState(IPointAuthenticationContext pointAuthenticationContext = null)
		{
			if (_siteLockState.HasValue)
			{
				return _siteLockState.Value;
			}

			if (pointAuthenticationContext == null)
			{
				pointAuthenticationContext = PointAuthenticationContext;
			}

			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, pointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);

			var siteProps = tenant.GetSitePropertiesByUrl(_url, false);
			tenant.Context.Load(siteProps);
			tenant.Context.ExecuteQueryCustomMivaVex();

			// The tenant's LockState string is parsed by name into SiteLockState. A string that
			// matches no member makes Enum.Parse throw.
			return (SiteLockState)Enum.Parse(typeof(SiteLockState), siteProps.LockState);
		}

		public void SetCurrentUserAsAdmin()
		{
			// Only delegated-user contexts have a user name to grant. For any other context this
			// method returns without doing anything.
			if (!(PointAuthenticationContext is DelegatedUserAuthenticationContext)) return;
			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _clientContext, PointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			tenant.SetSiteAdmin(_url, (PointAuthenticationContext as DelegatedUserAuthenticationContext).UserName, true);
			tenant.Context.ExecuteQueryCustomMivaVex();
			_isCurrentUserSiteAdmin = true;
			// After the grant, the context and site are rebuilt so that later reads go through a
			// freshly created, reloaded context.
			initialize();
		}

		public void RemoveCurrentUserAsAdmin()
		{
			if (!(PointAuthenticationContext is DelegatedUserAuthenticationContext)) return;
			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, _clientContext, PointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			tenant.SetSiteAdmin(_url, (PointAuthenticationContext as DelegatedUserAuthenticationContext).UserName, false);
			tenant.Context.ExecuteQueryCustomMivaVex();
			// Only the cached flag is updated here. The context is not rebuilt.
			_isCurrentUserSiteAdmin = false;
		}

		public void DeleteSite(IPointAuthenticationContext pointAuthenticationContext = null)
		{
			if (pointAuthenticationContext == null)
			{
				pointAuthenticationContext = PointAuthenticationContext;
			}

			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, pointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			// Deletion and restore both go through the tenant admin context and use the stored
			// site URL.
			tenant.DeleteSiteCollection(_url, true);
			tenant.Context.ExecuteQueryCustomMivaVex();
		}

		public void RestoreSite(IPointAuthenticationContext pointAuthenticationContext = null)
		{
			if (pointAuthenticationContext == null)
			{
				pointAuthenticationContext = PointAuthenticationContext;
			}

			var tenantClientContext = SPOClientContextFactory.Instance.Create(_adminUrl, pointAuthenticationContext);
			var tenant = new Tenant(tenantClientContext);
			tenant.RestoreDeletedSite(_url);
			tenant.Context.ExecuteQueryCustomMivaVex();
		}

		public class GroupAlreadyExistsException : Exception
		{
			public GroupAlreadyExistsException() { }
		}

		public class GroupOwnerNotFoundException : Exception
		{
			public GroupOwnerNotFoundException() { }
		}

		/// <summary>
		/// Thrown by RemoveUser and RemoveFromSiteAdministratorGroup when the target is the site
		/// owner.
		/// </summary>
		public class CannotDeleteOwnerException : Exception
		{
			public CannotDeleteOwnerException() { }
		}

		public class RemovingOwnAccountFromSiteCollectionException : Exception
		{
			public RemovingOwnAccountFromSiteCollectionException() { }
		}
	}
}
