/*
 * ClientList wraps one SharePoint CSOM list together with the client context and parent web it was
 * loaded through, and exposes the list's settings, role-assignment operations, item loading and
 * sharing-information lookups. Item collections are fetched lazily on first access and kept in
 * fields until Dispose. Folder URLs can be mapped to folder ids in a cache that the
 * unique-permission CAML query uses to narrow its scope. Most write operations change the CSOM
 * object and then call ExecuteQueryCustomMivaVex on the shared context at once, so each call is
 * its own server round trip. Sharing information is read either in batches through a separate
 * context or item by item over REST.
 */
using MivaVex.SecurityManager.Base.Enums;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using ListItemSearchResultSchema = MivaVex.SecurityManager.SPO.Model.JSON.SearchResultSchema;

using MivaVex.SecurityManager.SPO.Extensions;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Xml.Serialization;
using File = Microsoft.SharePoint.Client.File;

namespace MivaVex.SecurityManager.SPO.Model
{
	public partial class ClientList : ClientSecurableObject
	{
		/// <summary>
		/// Properties read fields of this CSOM object without loading them first, so a field not
		/// already loaded into the context fails on access; StorageMetrics is the one member that
		/// loads on demand.
		/// </summary>
		private Microsoft.SharePoint.Client.List _list;
		private ClientContext _context;

		private ClientWeb _web;

		/// <summary>
		/// Stays null until the first AddToFoldersCache call, which creates it with an
		/// invariant-culture, case-insensitive comparer.
		/// </summary>
		protected Dictionary<string, Guid> _foldersIdsCache;

		/// <summary>
		/// Null means the query has not run yet; an empty list means it ran, or was skipped, and
		/// found nothing.
		/// </summary>
		private List<ClientCSOMListItem> _listItemsWithUniquePermissions;

		/// <summary>
		/// Null until Items is first read; afterwards the loader's result is reused.
		/// </summary>
		private List<ClientListItem> _listItems;
		private List<ClientListItem> _listItemsNonRecursive;

		public Microsoft.SharePoint.Client.List List { get { return _list; } }

		public ClientList(ClientWeb web, Microsoft.SharePoint.Client.List list, ClientContext context)
		{
			_web = web;
			_list = list;
			_context = context;
		}

		/// <summary>
		/// Starts from the parent web's identity and overwrites its object type and list id, so a
		/// list is identified as its web plus the list GUID.
		/// </summary>
		public override ClientObjectIdentity ObjectIdentity
		{
			get
			{
				var siteObjId = ParentWeb.ObjectIdentity;
				siteObjId.ObjectType = SharePointObjectTypeEnum.List;
				siteObjId.ListSpId = ID.ToString();
				return siteObjId;
			}
		}

		public override ClientWeb CurrentWeb => ParentWeb;

		public bool Hidden => false;
		public override string Title => _list.Title;
		/// <summary>
		/// Url and ServerRelativeUrl both return the root folder's server-relative URL.
		/// </summary>
		public string Url => _list.RootFolder.ServerRelativeUrl;
		public string ServerRelativeUrl => _list.RootFolder.ServerRelativeUrl;
		public string Author => "";

		public ClientWeb ParentWeb
		{
			get
			{
				return _web;
			}
		}

		public int ItemCount { get { return _list.ItemCount; } }



		/// <summary>
		/// A later call with the same URL, compared case-insensitively, overwrites the stored id.
		/// </summary>
		public void AddToFoldersCache(string folderUrl, Guid folderID)
		{
			if( _foldersIdsCache == null)
			{
				_foldersIdsCache = new Dictionary<string, Guid>(StringComparer.InvariantCultureIgnoreCase);
			}
			_foldersIdsCache[folderUrl] = folderID;
		}

		/// <summary>
		/// Returns null both when the cache was never created and when the URL is not in it.
		/// </summary>
		public Guid? SearchFoldersCache(string folderUrl)
		{
			if (_foldersIdsCache != null && _foldersIdsCache.ContainsKey(folderUrl))
			{
				return _foldersIdsCache[folderUrl];
			}
			return null;
		}


		/// <summary>
		/// The first read runs the recursive unique-permission query with role assignments
		/// included; later reads return the same list without contacting the server.
		/// </summary>
		public IEnumerable<ClientCSOMListItem> ItemsWithUniquePermissions
		{
			get
			{
				if(_listItemsWithUniquePermissions == null)
				{
					_listItemsWithUniquePermissions = new List<ClientCSOMListItem>();

					//If there are not any items at all, don't do Caml query for list items with unique permissions
					if (_list.ItemCount == 0)
					{
						return _listItemsWithUniquePermissions;
					}

					// getItemsWithUniquePermissions is a lazy iterator, so AddRange is what
					// actually runs every page of the query.
					_listItemsWithUniquePermissions.AddRange(getItemsWithUniquePermissions(true));
				}
				return _listItemsWithUniquePermissions;
			}
		}

		/// <summary>
		/// Filters on HasUniqueRoleAssignments not equal to 0 across the whole list. When folderUrl
		/// is given, it narrows by the cached folder UniqueId, or, when no usable id is cached, to
		/// items whose FileDirRef or FileRef equals the URL. Nothing is sent until the result is
		/// enumerated, and each page is a separate ExecuteQuery.
		/// </summary>
		private IEnumerable<ClientCSOMListItem> getItemsWithUniquePermissions(bool includeRoleAssignments, string folderUrl = null)
		{
			var query =  new CamlQuery();
			query.ViewXml = "<View Scope='RecursiveAll'><Query><Where><Neq><FieldRef Name='HasUniqueRoleAssignments' /><Value Type='Boolean'>0</Value></Neq></Where></Query><RowLimit>{0}</RowLimit></View>";

			// Both formatted variants write the row limit as {{0}}, so string.Format leaves a
			// literal {0} for the Replace below. A cached id equal to BaseContext.MinId is treated
			// as unknown and falls back to the URL filter.
			if (!string.IsNullOrEmpty(folderUrl))
			{
				//Convert folder url to folder id, because if caml contains the url of the folder it won't find the folder itself
				//if it has unique permission. Convert folder url to folder id and it will return child items as well as the folder itself.
				if ( SearchFoldersCache(folderUrl) is Guid cachedFolderId && cachedFolderId != BaseContext.MinId)
				{
					//Perform caml query using unique item id
					query.ViewXml = string.Format("<View Scope='RecursiveAll'><Query><Where><Neq><FieldRef Name='HasUniqueRoleAssignments' /><Value Type='Boolean'>0</Value></Neq></Where></Query><RowLimit>{{0}}</RowLimit><QueryOptions><UniqueId>{0}</UniqueId></QueryOptions></View>", cachedFolderId);
				}
				else
				{
					//Get the folder by using caml query with the name
					query.ViewXml = string.Format("<View Scope='RecursiveAll'><Query><Where><And><Neq><FieldRef Name='HasUniqueRoleAssignments' /><Value Type='Boolean'>0</Value></Neq><Or><Eq><FieldRef Name='FileDirRef' /><Value Type='Text'>{0}</Value></Eq><Eq><FieldRef Name='FileRef' /><Value Type='Text'>{0}</Value></Eq></Or></And></Where></Query><RowLimit>{{0}}</RowLimit></View>", System.Security.SecurityElement.Escape(folderUrl));
				}

			}
			// Each page holds at most as many items as the list item loaders read at once.
			query.ViewXml = query.ViewXml.Replace("<RowLimit>{0}</RowLimit>", "<RowLimit>" + ClientListItemLoaderBase.INT_MaxItemsToReturn + "</RowLimit>");

			// A null position asks for the first page; the loop ends when the server returns no
			// position for the next page.
			Microsoft.SharePoint.Client.ListItemCollectionPosition position = null;
			do
			{
				query.ListItemCollectionPosition = position;
				Microsoft.SharePoint.Client.ListItemCollection items =  _list.GetItems(query);

				// With includeRoleAssignments false, only the fields needed for sharing lookups
				// are loaded, which keeps each page lighter.
				var includeExpression = ClientCSOMListItem.GetIncludeExpression(includeRoleAssignments);
				// ListItemCollectionPosition must be loaded explicitly, or the do/while would
				// always see null and stop after one page.
				_context.Load(items, z => z.ListItemCollectionPosition, z => z.Include(includeExpression));
				_context.ExecuteQueryCustomMivaVex();

				position = items.ListItemCollectionPosition;

				foreach (ListItem item in items)
				{
					// Each wrapper shares this list and context, so later calls on the item go
					// through the same connection.
					yield return new ClientCSOMListItem(this, item, _context);
				}

			} while (position != null);
		
		
		}

		/// <summary>
		/// Loaded once through ClientListItemLoader.LoadItems and cached until Dispose.
		/// </summary>
		public IEnumerable<ClientListItem> Items
		{
			get
			{
				if (_listItems == null)
				{
					_listItems = loadListItems();
				}
				return _listItems;
			}
		}

		/// <summary>
		/// Cached separately from Items; the two loaders run independently and each queries the
		/// server on its own first access.
		/// </summary>
		public IEnumerable<ClientListItem> ItemsNonRecursive
		{
			get
			{
				if (_listItemsNonRecursive == null)
				{
					_listItemsNonRecursive = loadListItemsNonRecursive();
				}
				return _listItemsNonRecursive;
			}
		}

		private List<ClientListItem> loadListItemsNonRecursive()
		{
			return new ClientListItemLoader(_context, this).LoadItemsNonRecursive();
		}

		private List<ClientListItem> loadListItems()
		{
			return new ClientListItemLoader(_context, this).LoadItems();
		}

		#region ClientPipeline

		public override Guid ID
		{
			get { return _list.Id; }
		}

		public override bool HasUniqueRoleAssignments
		{
			get { return _list.HasUniqueRoleAssignments; }
		}

		public override bool DoesUserHavePermissions(ClientUser user, BasePermissionsEnum permissions)
		{
			throw new NotImplementedException();
		}

		public override string AbsoluteUrl
		{
			get
			{
				// Keeps the scheme, host and port of the site collection URL and replaces its path
				// with the list's server-relative URL.
				Uri siteUri = new Uri(ParentWeb.SiteCollection.Url);
				UriBuilder absUrl = new UriBuilder(siteUri.Scheme, siteUri.Host, siteUri.Port, ServerRelativeUrl);
				return absUrl.Uri.ToString();
			}
		}
		
		public override IEnumerable<SPDocKitRoleAssignment> RoleAssignments
		{
			get
			{
				// Under the LoadProcess profile, a list that inherits permissions returns an empty
				// set without any request; otherwise assignments are resolved through the site
				// collection's client object cache.
				if (SharePointClientProfileScope.LoadProfile == ClientLoadProfileEnum.LoadProcess && !this.HasUniqueRoleAssignments)
					return new List<SPDocKitRoleAssignment>();

				return getSPDocKitRoleAssignments(_list.RoleAssignments, _context, ParentWeb.SiteCollection.GetClientObjectCache());
			}
		}

		public int BaseTemplate
		{
			get { return _list.BaseTemplate; }
		}

		public DateTime CreatedOn
		{
			get { return _list.Created; }
		}

		public DateTime LastUpdated
		{
			get { return _list.LastItemModifiedDate; }
		}

		public bool ForceCheckout
		{
			get { return _list.ForceCheckout; }
			// Setters like this one only change the local CSOM object; nothing reaches the server
			// until Update is called.
			set { _list.ForceCheckout = value; }
		}

		/// <summary>
		/// Sends every pending property change made through the setters in a single round trip.
		/// </summary>
		public void Update()
		{
			_list.Update();
			_context.ExecuteQueryCustomMivaVex();
		}

		public override void RemoveRoleAssignmentsById(ClientPrincipal principal)
		{
			// Queues the deletion and commits it immediately; the principal's whole assignment on
			// this list is removed.
			_list.RoleAssignments.GetByPrincipalId(principal.ID).DeleteObject();
			ClientContextExtensions.ExecuteQueryCustomMivaVex(_context);
		}

		//Removes all role definitions except Limited Access on current object
		public override void RemoveRoleAssignmentsFromCurrentScopeOnly(ClientPrincipal principal)
		{
			// Takes two round trips: the bindings must be loaded before they can be iterated, and
			// the removals are then sent together with Update. RoleType.Guest is the binding kind
			// that is kept.
			Microsoft.SharePoint.Client.RoleAssignment roleAssignment = _list.RoleAssignments.GetByPrincipalId(principal.ID);
			IEnumerable<Microsoft.SharePoint.Client.RoleDefinition> roleDefs = _context.LoadQuery(roleAssignment.RoleDefinitionBindings);
			ClientContextExtensions.ExecuteQueryCustomMivaVex(_context);


			foreach(var roleDef in roleDefs)
			{
				if (roleDef.RoleTypeKind != RoleType.Guest)
				{
					roleAssignment.RoleDefinitionBindings.Remove(roleDef);
				}
			}

			roleAssignment.Update();
			ClientContextExtensions.ExecuteQueryCustomMivaVex(_context);
		}


		public override void AddRoleAssignment(SPDocKitRoleAssignment roleAssignment)
		{
			throw new NotImplementedException();
		}

		public override void AddRoleAssignment(ClientPrincipal principal, List<SPDocKitRoleDefinition> roles)
		{
			// Matches the requested roles by ID against the root web's role definitions; roles
			// that are not found there are left out.
			List<SPDocKitRoleDefinition> foundRoleDefs = SiteCollection.RootWeb.RoleDefinitions.Where(x => roles.Any(y => y.ID == x.ID)).ToList();
			AddRoleAssignment(_list, _context, principal, foundRoleDefs);
		}

		public override ClientPrincipal ResolvePrincipal(int principalSpID, PrincipalTypeEnum principalType)
		{
			//Completly delegate finding to parent because list actually doesn't know it's parent.
			//Site, list and web are all treated by parent in the same dimension
			return _web.ResolvePrincipal(principalSpID, principalType);
		}

		public override ClientSite SiteCollection => _web.SiteCollection;

		/// <summary>
		/// After Dispose the list, web and context references are null, so any member that touches
		/// them throws.
		/// </summary>
		public override void Dispose()
		{
			if (_listItems != null)
			{
				_listItems.Clear();
			}
			if(_listItemsWithUniquePermissions != null)
			{
				_listItemsWithUniquePermissions.Clear();
			}

			_list = null;
			_web = null;
			_context = null;
		}

		public override void BreakRoleInheritance(bool copyRoleDefinitions)
		{
			// Passes clearSubscopes as false, so child items and folders that already have unique
			// permissions keep them.
			_list.BreakRoleInheritance(copyRoleDefinitions, false);
			this._context.ExecuteQueryCustomMivaVex();
		}

		public override void RestoreRoleInheritance()
		{
			_list.ResetRoleInheritance();
			this._context.ExecuteQueryCustomMivaVex();
		}

		public bool OnQuickLaunch
		{
			get
			{
				return _list.OnQuickLaunch;
			}
			set
			{
				_list.OnQuickLaunch = value;
			}
		}
		public bool EnableVersioning
		{
			get
			{
				return _list.EnableVersioning;
			}
			set
			{
				_list.EnableVersioning = value;
			}
		}
		public bool EnableMinorVersions
		{
			get
			{
				return _list.EnableMinorVersions;
			}
			set
			{
				_list.EnableMinorVersions = value;
			}
		}
		public bool EnableModeration
		{
			get
			{
				return _list.EnableModeration;
			}
			set
			{
				_list.EnableModeration = value;
			}
		}
		public DraftVisibilityEnum DraftVersionVisibility
		{
			get
			{
				// Maps the CSOM enum onto the product's own enum; any value outside the three
				// known ones throws.
				switch(_list.DraftVersionVisibility)
				{
					case Microsoft.SharePoint.Client.DraftVisibilityType.Approver:
						return DraftVisibilityEnum.Approver;

					case Microsoft.SharePoint.Client.DraftVisibilityType.Author:
						return DraftVisibilityEnum.Author;

					case Microsoft.SharePoint.Client.DraftVisibilityType.Reader:
						return DraftVisibilityEnum.Reader;

					default:
						throw new Exception("Unknown DraftVersionVisibility type.");
				}
			}
			set
			{
				// Only sets the local property; call Update to persist it.
				switch (value)
				{
					case DraftVisibilityEnum.Approver:
						_list.DraftVersionVisibility = Microsoft.SharePoint.Client.DraftVisibilityType.Approver;
						break;

					case DraftVisibilityEnum.Author:
						_list.DraftVersionVisibility = Microsoft.SharePoint.Client.DraftVisibilityType.Author;
						break;

					case DraftVisibilityEnum.Reader:
						_list.DraftVersionVisibility = Microsoft.SharePoint.Client.DraftVisibilityType.Reader;
						break;

					default:
						throw new Exception("Unknown DraftVisibility type.");
				}
			}
		}

		public ClientCSOMListItem GetListItemByUniqueId(Guid id)
		{
			return getListItemByUniqueIdSpo(id);
		}

		/// <summary>
		/// Loads the full include expression, role assignments included, in one round trip per
		/// call.
		/// </summary>
		private ClientCSOMListItem getListItemByUniqueIdSpo(Guid id)
		{
			var item = _list.GetItemByUniqueId(id);
			var includeExpression = ClientCSOMListItem.GetIncludeExpression(true);
			_context.Load(item, includeExpression);
			_context.ExecuteQueryCustomMivaVex();

			return new ClientCSOMListItem(this, item, _context);
		}

		public ClientCSOMListItem GetListItemById(int id)
		{
			var item = _list.GetItemById(id);
			var includeExpression = ClientCSOMListItem.GetIncludeExpression(true);
			_context.Load(item, includeExpression);
			_context.ExecuteQueryCustomMivaVex();

			return new ClientCSOMListItem(this, item, _context);
		}

		public ClientListItemSharingInfo GetItemSharingLinks (ClientListItem item)
		{
			// Opens a separate context for the current web, derived from this one, and disposes it
			// after the single lookup.
			using (var ctx = SPOClientContextFactory.Instance.Create(this.CurrentWeb.AbsoluteUrl, this._context))
			{
				var sharingInfo = ObjectSharingInformation.GetListItemSharingInformation(ctx, ID, item.ItemId, false, false, false, true, false, false);
				ctx.Load(sharingInfo);
				ctx.ExecuteQueryCustomMivaVex();

				return new ClientListItemSharingInfo(item, sharingInfo);
			}
		}


		public IEnumerable<ClientListItemSharingInfo> GetItemSharingLinks(List<Guid> itemFilter, string searchForFolderUrl = null)
		{
			// Runs the recursive unique-permission query without role assignments and materializes
			// every page before filtering by itemFilter on ID. An empty result returns before any
			// sharing context is opened.
			var result = this.getItemsWithUniquePermissions(false, folderUrl: searchForFolderUrl).ToList();

			if(result.Count == 0)
			{
				return new List<ClientListItemSharingInfo>();
			}
			

			return GetItemSharingLinks(result.Cast<ClientListItem>().Where(x => itemFilter.Contains(x.ID)));
		}


		/// <summary>
		/// Lazy iterator. The context is created on the first item only, so an empty sequence opens
		/// none. Items without unique role assignments yield a null sharing result at once, while
		/// the others are queued and flushed when the batch passes 10 entries. For example, 25
		/// unique items go out as requests of 11, 11 and 3, and results can come back in a
		/// different order from the input.
		/// </summary>
		public IEnumerable<ClientListItemSharingInfo> GetItemSharingLinks(IEnumerable<ClientListItem> items)
		{
			//Key is the spoItem that is sent for this batch
			Dictionary<ClientListItem, ObjectSharingInformation> batch = new Dictionary<ClientListItem, ObjectSharingInformation>();

			ClientContext ctx = null;

			//Batch for 10 requests
			try
			{
				foreach(var itemOuter in items)
				{
					if(ctx == null)
					{
						ctx = global::MivaVex.SecurityManager.SPO.Authentication.SPOClientContextFactory.Instance.Create(this.CurrentWeb.AbsoluteUrl, this._context);
					}
					if (itemOuter.HasUniqueRoleAssignments == false)
					{
						yield return new ClientListItemSharingInfo(itemOuter, (ObjectSharingInformation)null);
						continue;
					}

					var sharingInfo = ObjectSharingInformation.GetListItemSharingInformation(ctx, ID, itemOuter.ItemId, false, false, false, true, false, false);

					// The dictionary is keyed by item, so the same item appearing twice keeps only
					// its latest queued request.
					batch[itemOuter] = sharingInfo;

					if (batch.Count > 10)
					{
						foreach (var info in ClientList.batchLoad(ctx, batch))
						{
							yield return info;
						}
						batch.Clear();
					}

				}

				if (batch.Count > 0)
				{
					foreach (var info in ClientList.batchLoad(ctx, batch))
					{
						yield return info;
					}
				}
			}finally
			{
				// Runs when enumeration finishes or the enumerator is disposed early, so the
				// separate context is not left open.
				ctx?.Dispose();
			}
		}

		/// <summary>
		/// Sends all queued loads in one round trip. The returned Select is lazy over the
		/// dictionary, so it must be enumerated before the caller clears the batch, as the loops
		/// above do.
		/// </summary>
		internal static IEnumerable<ClientListItemSharingInfo> batchLoad(ClientContext context, Dictionary<ClientListItem, ObjectSharingInformation> batch)
		{
			
				foreach (var si in batch.Values)
				{
					context.Load(si);
				}
				context.ExecuteQueryCustomMivaVex();



			return batch.Select(x => new ClientListItemSharingInfo(x.Key, x.Value));
		}

		public IEnumerable<ClientListItemSharingInfo> GetItemSharingLinksREST(IEnumerable<ClientListItem> items)
		{
			foreach (var item in items)
			{
				yield return GetItemSharingLinksREST(item);
			}
		}

		/// <summary>
		/// Calls the REST GetSharingInformation endpoint for one item inside
		/// RetryHelper.RetryWebRequest. It returns null whenever the request completes with a
		/// status other than OK.
		/// </summary>
		public ClientListItemSharingInfo GetItemSharingLinksREST(ClientListItem item)
		{
			// The trailing slash is trimmed so that appending "/_api" does not produce a double
			// slash.
			var webUri = _web.AbsoluteUrl.TrimEnd((char)'/');

			ClientListItemSharingInfo itemSharingInfo = null;
			RetryHelper.RetryWebRequest(() =>
			{
				var uri = new Uri(webUri + $"/_api/web/Lists('{item.ParentList.ID}')/GetItemByID('{item.ItemId}')/GetSharingInformation?$Expand=sharingLinkTemplates");
				using (WebRequestExecutor executor = this._context.WebRequestExecutorFactory.CreateWebRequestExecutor(this._context, uri.ToString()))
				{
					executor.WebRequest.Method = "POST";
					executor.RequestContentType = "application/json;odata=verbose";
					executor.WebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
					// This header is set only in default authentication mode.
					if (this._context.AuthenticationMode == ClientAuthenticationMode.Default)
					{
						executor.RequestHeaders["X-RequestForceAuthentication"] = "true";
					}
					if (this._context.FormDigestHandlingEnabled)
					{
						//Only for on-premise because this object was created with factory because this context was cloned from factory.
						//Set the digest
						var digest = this._context.GetRequestDigest().GetAwaiter().GetResult();
						// The digest header is sent only when one was obtained; the lookup blocks
						// synchronously.
						if (digest != null)
						{
							executor.RequestHeaders["X-RequestDigest"] = digest;
						}
					}


					executor.Execute();


					using (Stream stream = executor.GetResponseStream())
					{
						using (var sr = new StreamReader(stream))
						{
							// Returning here exits only the lambda, leaving itemSharingInfo null.
							if (executor.StatusCode != HttpStatusCode.OK)
							{
								return;
							}

							// The response body is read with XmlSerializer into
							// GetSharingInformationData.
							XmlSerializer ser = new XmlSerializer(typeof(GetSharingInformationData));
							var responseData = (GetSharingInformationData)ser.Deserialize(sr);



							itemSharingInfo = new ClientListItemSharingInfo(item, responseData);
						}
					}
				}

			});

			return itemSharingInfo;
		}

		public BaseTypeEnum BaseType
		{
			get {
				// A numeric cast, so the product enum's values must line up with the CSOM BaseType
				// values.
				return (BaseTypeEnum)_list.BaseType;
			}
		}

		public StorageMetrics StorageMetrics
		{
			get
			{
				// Loads StorageMetrics only when it is not already on the root folder object, so
				// later reads cost no round trip.
				if (!_list.RootFolder.IsObjectPropertyInstantiated("StorageMetrics"))
				{
					_context.Load(_list.RootFolder, x => x.StorageMetrics);
					_context.ExecuteQueryCustomMivaVex();
				}
				return _list.RootFolder.StorageMetrics;
			}
		}

		public override void RemoveRoleDefinitionFromRoleAssigment(SPDocKitRoleDefinition roleDefinition, SPDocKitRoleAssignment roleAssignment, ClientPrincipal principal)
		{
			RemoveRoleDefinitionFromRoleAssigment(_list, roleDefinition, roleAssignment, principal);
		}

		/// <summary>
		/// Reads items from the list passed in, not from this list, and lets the parent web format
		/// them.
		/// </summary>
		public IEnumerable<AccessRequestInfo> GetAccessRequests(Microsoft.SharePoint.Client.List list)
		{

			ListItemCollection items = GetListItemCollection(list);

			var result = _web.FormatAccessRequests(items);
			return result;
		}
		#endregion


	}


}
