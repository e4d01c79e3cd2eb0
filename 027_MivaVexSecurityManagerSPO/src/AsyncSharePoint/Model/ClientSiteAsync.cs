/*
 * Wraps one SharePoint site collection reached through a client object model context and loads its
 * basic properties in one asynchronous start-up. OpenSiteAsync is the only way to build an
 * instance: it runs initializeAsync, which queues the site, owner and current-user loads and, when
 * asked, the root web's own initialization, then awaits them together. The ClientContext is
 * created lazily and shared with the root web, so this object owns and disposes it. Members
 * guarded by checkInitialization throw until start-up has finished, while the others read the
 * loaded Site directly.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Online.SharePoint.TenantManagement;
using Microsoft.SharePoint.Client;
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.Model;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Exceptions;
using MivaVex.SecurityManager.SPO.Model;
using MivaVex.SecurityManager.SPO.Utilities;

namespace MivaVex.SecurityManager.SPO.AsyncSharePoint.Model
{
    public class ClientSiteAsync : IDisposable
    {
        #region private fields

        private readonly string _url;
        private readonly Guid _tenantId;
        private readonly IPointAuthenticationContext _pointAuthenticationContext;
        /// <summary>
        /// Passed only to the root web's initialization, so it has no effect when _loadRootWeb is
        /// false and RootWeb stays null.
        /// </summary>
        private readonly bool _includeRoleAssignements;
        private readonly bool _loadRootWeb;

        private ClientContext _clientContext;
        private bool _isCurrentUserSiteAdmin;

        private Site _site;

        private ClientWebAsync _rootWeb;

        #endregion

        public bool IsInitialized { get; private set; }

        #region static methods

        /// <summary>
        /// Any failure during initialization propagates as an exception, so a returned instance
        /// always has IsInitialized set.
        /// </summary>
        public static async Task<ClientSiteAsync> OpenSiteAsync(ConnectedSiteCollectionInfo info, IPointAuthenticationContext authenticationContext, bool includeRoleAssignements = false, bool loadRootWeb = true)
        {
            var clientSite = new ClientSiteAsync(info.TenantId, info.Url, authenticationContext, includeRoleAssignements, loadRootWeb);
            await clientSite.initializeAsync();

            return clientSite;
        }

        #endregion

        #region .ctor

        private ClientSiteAsync(Guid tenantId, string siteUrl, IPointAuthenticationContext pointAuthenticationContext, bool includeRoleAssignements, bool loadRootWeb)
        {
            _url = siteUrl;
            _tenantId = tenantId;
            _pointAuthenticationContext = pointAuthenticationContext;
            _includeRoleAssignements = includeRoleAssignements;
            _loadRootWeb = loadRootWeb;
        }

        #endregion

        #region static

        /// <summary>
        /// The first six Site properties are always requested, and the four upgrade and lock
        /// properties are added unless the load profile is Structure, giving 10 or 6 expressions.
        /// </summary>
        public static Expression<Func<Site, object>>[] GetIncludeExpression()
        {
            var includeExpressions = new List<Expression<Func<Site, object>>>();
            includeExpressions.Add(x => x.Id);
            includeExpressions.Add(x => x.Url);
            includeExpressions.Add(x => x.ServerRelativeUrl);
            includeExpressions.Add(x => x.ShareByEmailEnabled);
            includeExpressions.Add(x => x.ShareByLinkEnabled);
            includeExpressions.Add(x => x.GroupId);

            if (SharePointClientProfileScope.LoadProfile != ClientLoadProfileEnum.Structure)
            {
                includeExpressions.Add(x => x.CompatibilityLevel);
                includeExpressions.Add(x => x.LockIssue);
                includeExpressions.Add(x => x.ReadOnly);
                includeExpressions.Add(x => x.AllowSelfServiceUpgrade);
            }

            return includeExpressions.ToArray();
        }

        #endregion

        #region protected properties

        /// <summary>
        /// Created on first access through the factory from the site URL and authentication
        /// context, then reused by this object and handed to its root web.
        /// </summary>
        protected ClientContext ClientContext
        {
            get
            {
                if (_clientContext == null)
                {
                    _clientContext = SPOClientContextFactory.Instance.Create(_url, _pointAuthenticationContext);
                }
                return _clientContext;
            }
        }
        #endregion

        #region init

        private async Task initializeAsync()
        {
            // _site must be taken before either task starts, because initializeSiteInfo loads it
            // and the root web is built from _site.RootWeb.
            _site = ClientContext.Site;

            try
            {
                // Site info and root web initialization run against the same ClientContext and are
                // awaited together; IsInitialized becomes true only when both complete without
                // error.
                var tasks = new List<Task>();

                tasks.Add(initializeSiteInfo());

                // initialize root web
                if (_loadRootWeb)
                {
                    _rootWeb = new ClientWebAsync(this, _site.RootWeb, null, ClientContext);
                    tasks.Add(_rootWeb.InitializeAsync(_includeRoleAssignements));
                }

                await Task.WhenAll(tasks);

                IsInitialized = true;
            }
            catch (Exception ex)
            {
                // tryHandleException either throws a ClientException or returns false, in which
                // case the original is rethrown with its stack intact.
                if (!tryHandleException(ex))
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Queues the site properties, the current user's IsSiteAdmin flag and the owner, then
        /// sends them in one round trip; the flag can only be read after the query returns, so that
        /// assignment comes last.
        /// </summary>
        private async Task initializeSiteInfo()
        {
            ClientContext.Load(_site, GetIncludeExpression());
            loadIfCurrentUserIsAdminInformation();
            ClientContext.Load(_site.Owner, ClientUser.GetIncludeExpression());
            await ClientContext.ExecuteQueryCustomMivaVexAsync();
            _isCurrentUserSiteAdmin = ClientContext.Web.CurrentUser.IsSiteAdmin;
        }

        private void loadIfCurrentUserIsAdminInformation()
        {
            ClientContext.Load(ClientContext.Web.CurrentUser, x => x.IsSiteAdmin);
        }

        /// <summary>
        /// An AggregateException is unwrapped to its InnerException first, so a wrapped
        /// WebException is handled like a direct one. The method never returns true: recognised
        /// failures become a ClientException with a readable message, and anything else returns
        /// false for the caller to rethrow.
        /// </summary>
        private bool tryHandleException(Exception e)
        {
            var ex = e;

            var ae = e as AggregateException;
            if (ae != null)
            {
                ex = ae.InnerException;
            }

            var webException = ex as WebException;
            if (webException != null)
            {
                throw new ClientException(webException);
            }

            var signinException = ex as CsomSigninException;
            if (signinException != null)
            {
                throw new ClientException("Invalid username or password!", signinException);
            }

            var csomServerConnectionException = ex as CsomServerConnectionException;
            if (csomServerConnectionException != null)
            {
                throw new ClientException("Error connecting to host server.", csomServerConnectionException);
            }

            var unAuthorizedAccessException = ex as UnauthorizedAccessException;
            if (unAuthorizedAccessException != null)
            {
                throw new ClientException("Access is denied. Please verify that you have sufficient permissions to access this site.", unAuthorizedAccessException);
            }

            return false;
        }

        #endregion

        #region public properties

        /// <summary>
        /// Prefers the constructor URL, falls back to the loaded Site.Url and ensures a trailing
        /// slash, so ".../sites/hr" becomes ".../sites/hr/".
        /// </summary>
        public string Url
        {
            get
            {
                var result = _url ?? _site.Url;
                if (!result.EndsWith("/"))
                {
                    result = result + "/";
                }
                return result;
            }
        }

        public bool AnonymousLinkSharingStatus => _site.ShareByLinkEnabled;

        /// <summary>
        /// Built anew on each call, so ClientWebAsync can change the returned object without
        /// affecting the site collection's; both id fields carry the slash-terminated Url.
        /// </summary>
        public ClientObjectIdentity ObjectIdentity => new ClientObjectIdentity
        {
            ObjectType = SharePointObjectTypeEnum.SITECOLLECTION,
            SiteCollectionSpId = Url,
            SiteUrl = Url,
            TenantId = _tenantId
        };

        public ClientWebAsync RootWeb => _rootWeb;

        public ClientUser PrimaryAdministrator
        {
            get
            {
                checkInitialization();
                return new ClientUser(_site.Owner, ClientContext);
            }
        }

        public string ServerRelativeUrl
        {
            get
            {
                if(_url == null)
                {
                    return _site.ServerRelativeUrl;
                }

                var webUrl = _url;
                var webUrlSlashIndex = webUrl.IndexOf("/", 9);
                var serverRelativeUrl = "";
                if (webUrlSlashIndex == -1)
                {
                    serverRelativeUrl = "/";
                }
                else
                {
                    serverRelativeUrl = webUrl.Substring(webUrlSlashIndex, webUrl.Length - webUrlSlashIndex);
                }
                if (serverRelativeUrl == "/" && _url.Contains("-my.sharepoint"))
                {
                    serverRelativeUrl = _url;
                }
                return serverRelativeUrl;
            }
        }

        public bool IsCurrentUserSiteAdmin
        {
            get
            {
                checkInitialization();
                return _isCurrentUserSiteAdmin;
            }
        }

        /// <summary>
        /// Neither flag gives Disabled, email only gives ExternalUserSharingOnly, both give
        /// ExternalUserAndGuestSharing, and link without email falls through to Disabled; it never
        /// returns null.
        /// </summary>
        public SharingCapabilities? SharingCapability
        {
            get
            {
                checkInitialization();
                if (!_site.ShareByEmailEnabled && !_site.ShareByLinkEnabled)
                {
                    return Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities.Disabled;
                }
                else if (_site.ShareByEmailEnabled && !_site.ShareByLinkEnabled)
                {
                    return Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities.ExternalUserSharingOnly;
                }
                else if (_site.ShareByEmailEnabled && _site.ShareByLinkEnabled)
                {
                    return Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities.ExternalUserAndGuestSharing;
                }

                return Microsoft.Online.SharePoint.TenantManagement.SharingCapabilities.Disabled;
            }
        }

        public bool IsGroupConnected => _site.GroupId != Guid.Empty;

        public Guid GroupId
        {
            get { return _site.GroupId; }
        }

        /// <summary>
        /// Size in Bytes
        /// </summary>
        public long? StorageUsedBytes
        {
            // Usage is not part of the start-up load, so a blocking query fetches it the first
            // time it is missing. Any failure is logged and returned as null rather than thrown.
            get
            {
                try
                {
                    if (!_site.IsPropertyAvailable(nameof(Site.Usage)))
                    {
                        _clientContext.Load(_site, x => x.Usage);
                        _clientContext.ExecuteQueryCustomMivaVex();
                    }
                    return _site.Usage.Storage;
                }
                catch (Exception ex)
                {
                    LogManager.WriteException(ex);
                    return null;
                }
            }
        }

        #endregion

        private void checkInitialization()
        {
            if (!IsInitialized)
            {
                throw new ArgumentNullException("Object must be initialized first");
            }
        }

        /// <summary>
        /// Disposes the root web before the context it borrows, then drops the Site reference.
        /// </summary>
        public void Dispose()
        {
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
    }
}
