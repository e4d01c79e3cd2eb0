/*
 * Turns a SharePoint Online document library URL into tenant, site collection, web and library
 * parts, then checks each part against SharePoint and returns identifiers for it.
 * ExtractPathFromUrl picks one of two regex parsers based on the URL's shape. The string overload
 * of EnsureUrl passes the parsed parts to the five-part overload. That overload signs in app-only
 * through the tenant admin endpoint, loads the site, records it through the sites repository, then
 * opens the web and then the list. Each of those steps needs the object loaded by the one before
 * it, and each failure surfaces as a SubscriptionUrlException with a user-facing message.
 */
using Microsoft.Online.SharePoint.TenantAdministration;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Crawling;
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// SiteCollection server relative: /sites/Examples
    /// Web server relative: Examples/subsite
    /// Document library path: Shared Documents
    /// </summary>
    public class ResolveSharePointUrl
    {
        private readonly ITenantRepository _tenantRepository;
        private readonly ISitesRepository _sitesRepository;
        public ResolveSharePointUrl(ITenantRepository tenantRepository, ISitesRepository sitesRepository)
        {
            _tenantRepository = tenantRepository;
            _sitesRepository = sitesRepository;
        }

        public (string tenantName, string siteCollectionPath, string webPath, string documentLibraryPath) ExtractPathFromUrl(string fullUrl)
        {
            // Personal OneDrive URLs are turned away first, before the broader .sharepoint.com
            // checks below could accept them; all these Contains checks are case-sensitive.
            if (fullUrl.Contains("-my.sharepoint.com/personal/"))
            {
                throw new SubscriptionUrlException("OneDrives are not supported.");
            }

            // Handle URLs with '/sites/'
            if (fullUrl.Contains(".sharepoint.com/sites/") || fullUrl.Contains(".sharepoint.com/teams/"))
            {
                return extractPathFromSharePointSiteUrl(fullUrl);
            }

            // Handle URLs without '/sites/'
            if (fullUrl.Contains(".sharepoint.com/"))
            {
                return extractFromSharePointRootUrl(fullUrl);
            }

            throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
        }

        /// <summary>
        /// Parses the URL and then validates the parts; parse errors are thrown before any
        /// SharePoint request is made.
        /// </summary>
        public async Task<(int tenantID, Guid siteCollectionGuid, Guid documentLibraryGuid, string libraryTitle)> EnsureUrl(int tenantId, string fullUrl)
        {
            var pathComponents = ExtractPathFromUrl(fullUrl);

            return await EnsureUrl(tenantId,
                pathComponents.tenantName,
                pathComponents.siteCollectionPath,
                pathComponents.webPath,
                pathComponents.documentLibraryPath);
        }

        /// <summary>
        /// Example or uploadFolder
        /// </summary>
        /// <param name="siteCollectionPath"> For path https://siteName.sharepoint.com/sites/Example</param>
        /// <param name="webPath"> For path https://siteName.sharepoint.com/sites/Example/uploadFolder</param>
        public async Task<(int tenantID, Guid siteCollectionGuid, Guid documentLibraryGuid, string libraryTitle)> EnsureUrl(int tenantId, string tenantName, string siteCollectionPath, string webPath, string documentLibraryPath)
        {
            Microsoft.SharePoint.Client.Site site = null;
            Microsoft.SharePoint.Client.Web web = null;
            // Last segment of the site collection path, used only in error messages:
            // "/sites/Examples" gives "Examples", an empty path gives an empty string that the
            // messages show as "/", and a null path gives null.
            string siteUrlName = siteCollectionPath?.Split(new char[] { '/' }).Last();

            Tenant tenant;
            try
            {
                var tenantUrl = $@"https://{tenantName}-admin.sharepoint.com";

                var auth = PointAuthenticationManager.Instance;
                var tenantGuid = await _tenantRepository.GetTenantGuid(tenantId);
                var backEndAuth = auth.CreateBackEndAppOnlyAuthenticationContext(tenantGuid);
                tenant = new Tenant(SPOClientContextFactory.Instance.Create(tenantUrl, backEndAuth));
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                throw new SubscriptionUrlException($"Tenant {tenantName} not be found.");
            }

            string siteFullUrl;
            // An empty path means the library lives under the root site collection, which is what
            // the root-URL parser produces.
            if (!string.IsNullOrEmpty(siteCollectionPath))
            {
                siteFullUrl = $@"https://{tenantName}.sharepoint.com{siteCollectionPath}";
            }
            else
            {
                siteFullUrl = $@"https://{tenantName}.sharepoint.com/";
            }
            try
            {
                // CSOM only queues GetSiteByUrl and Load; the request is sent by the execute call,
                // so errors from a bad URL appear there.
                site = tenant.GetSiteByUrl(siteFullUrl);
                tenant.Context.Load(site);
                await tenant.Context.ExecuteQueryCustomMivaVexAsync(CancellationToken.None);
            }
            catch (System.Net.WebException ex)
            {
                LogManager.WriteException(ex, "", false);
                // A WebException with this HResult is reported as a missing tenant; any other web
                // error, and any other exception in the next catch, is reported as a missing site.
                if (ex.HResult == -2146233079)
                {
                    throw new SubscriptionUrlException($"Tenant {tenantName} not found.");
                }
                else
                {
                    throw new SubscriptionUrlException($"Site {(string.IsNullOrEmpty(siteUrlName) ? "/" : siteUrlName )} not found.");
                }

            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                throw new SubscriptionUrlException($"Site {(string.IsNullOrEmpty(siteUrlName) ? "/" : siteUrlName )} not found.");
            }

            // Needs site.Url and site.Id, which are only populated after the load above; whatever
            // EnsureSite returns is what the tuple later returns as tenantID.
            int tenantID = await _sitesRepository.EnsureSite(tenantId, site.Url, site.Id);

            try
            {
                // webPath is taken relative to the site collection, e.g. "subsite" under
                // "/sites/Examples".
                web = site.OpenWeb(webPath);

                site.Context.Load(web); 

                await site.Context.ExecuteQueryCustomMivaVexAsync(CancellationToken.None);
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                throw new SubscriptionUrlException($"{siteUrlName?.TrimEnd('/')}/{webPath} not found.");
            }

            try
            {
                // Builds the list's server-relative URL from the loaded web, e.g.
                // "/sites/Examples/subsite" plus "/Shared Documents"; TrimEnd keeps a root web's
                // trailing "/" from doubling the slash.
                var list = web.GetList($"{web.ServerRelativeUrl.TrimEnd('/')}/{documentLibraryPath}");

                web.Context.Load(list);

                await web.Context.ExecuteQueryCustomMivaVexAsync(CancellationToken.None);

                // BaseType 1 = DocumentLibrary
                if (list.BaseType != Microsoft.SharePoint.Client.BaseType.DocumentLibrary)
                {
                    throw new SubscriptionUrlException($"{list.Title} is not a document library.");
                }

                string parentWebUrl = list.ParentWebUrl.TrimEnd('/');
                string documentLibraryFullPath = $"https://{tenantName}.sharepoint.com{parentWebUrl}/{documentLibraryPath}";

                return (tenantID, web.Id, list.Id, documentLibraryFullPath);
            }
            catch(SubscriptionUrlException)
            {
                throw;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                throw new SubscriptionUrlException($"{documentLibraryPath} not found.");
            }
        }

        /// <summary>
        /// Handles URLs with no /sites/ or /teams/ segment, so the site collection path is always
        /// empty and everything after the host is the web path plus the library.
        /// </summary>
        private (string tenantName, string siteCollectionPath, string webPath, string documentLibraryPath) extractFromSharePointRootUrl(string fullUrl)
        {
            // Decoding first lets the regex and the returned names contain spaces, e.g.
            // "Shared%20Documents" becomes "Shared Documents".
            string decodedFullUrl = HttpUtility.UrlDecode(fullUrl.Trim());
            string siteCollectionPath = "";

            string pattern = @"^https:\/\/([a-zA-Z0-9-]+)\.sharepoint\.com\/((.*?))(?:\/|$)(?:Forms\/AllItems\.aspx|AllItems\.aspx|$)";
            Match match = Regex.Match(decodedFullUrl.Trim(), pattern);

            // A failed match leaves every group unsuccessful, so this check also catches URLs the
            // pattern does not fit.
            string siteName = match.Groups[1].Success ? match.Groups[1].Value : string.Empty;
            if (string.IsNullOrEmpty(siteName))
            {
                throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
            }

            string webServerRelativeUrl = match.Groups[3].Success ? match.Groups[3].Value : string.Empty;
            if (string.IsNullOrEmpty(webServerRelativeUrl))
            {
                throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
            }

            string[] pathElements = webServerRelativeUrl.Split(new char[] { '/' },
                    StringSplitOptions.RemoveEmptyEntries);

            string webPath = string.Empty;
            string documentLibraryPath = pathElements.Last();

            if (pathElements.Length == 1) // Library is in root web
            {
                return (siteName, siteCollectionPath, webPath, documentLibraryPath);
            }

            // Lists keep their Lists/ prefix in the library path: "Lists/Tasks" yields web path ""
            // and library "Lists/Tasks", while "sub/Shared Documents" yields web "sub" and library
            // "Shared Documents".
            if (pathElements[pathElements.Length - 2] == "Lists")
            {
                documentLibraryPath = "Lists/" + documentLibraryPath;
                webPath = string.Join("/", pathElements.Where((x, i) => i < pathElements.Length - 2));
            }
            else
            {
                webPath = string.Join("/", pathElements.Where((x, i) => i < pathElements.Length - 1));
            }

            return (siteName, siteCollectionPath, webPath, documentLibraryPath);
        }

        /// <summary>
        /// Handles /sites/ and /teams/ URLs: the site collection is the first segment after that
        /// prefix, and the rest is split into web path and library as in the root parser.
        /// </summary>
        private (string tenantName, string siteCollectionPath, string webPath, string documentLibraryPath) extractPathFromSharePointSiteUrl(string fullUrl)
        {
            string decodedFullUrl = HttpUtility.UrlDecode(fullUrl.Trim());

            string pattern = @"^https:\/\/([a-zA-Z0-9-]+)\.sharepoint\.com(\/sites\/|\/teams\/)((.*?)(?:\/|$)(.*?))(?:\/|$)(?:Forms\/AllItems\.aspx|AllItems\.aspx|$)";
            Match match = Regex.Match(decodedFullUrl.Trim(), pattern);

            string siteName = match.Groups[1].Success ? match.Groups[1].Value : string.Empty;
            if (string.IsNullOrEmpty(siteName))
            {
                throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
            }

            string sitesFolderName = match.Groups[2].Value;

            string siteCollectionPath = match.Groups[4].Success ? match.Groups[4].Value : string.Empty;
            if (string.IsNullOrEmpty(siteCollectionPath))
            {
                throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
            }

            string webServerRelativeUrl = match.Groups[5].Success ? match.Groups[5].Value : string.Empty;
            // A URL that names only the site collection, such as /sites/Examples, leaves group 5
            // empty and is rejected here, because a library must follow.
            if (string.IsNullOrEmpty(webServerRelativeUrl))
            {
                throw new SubscriptionUrlException("We encountered a problem while validating your URL.");
            }
            string[] pathElements = webServerRelativeUrl.Split(new char[] { '/' },
                StringSplitOptions.RemoveEmptyEntries);

            string webPath = string.Empty;
            string documentLibraryPath = pathElements.Last();

            if (pathElements.Length == 1) // Library is in root web
            {
                // The prefix keeps its slashes, so the site collection path comes out as
                // "/sites/Examples", ready to be appended to the host in EnsureUrl.
                return (siteName, sitesFolderName + siteCollectionPath, webPath, documentLibraryPath);
            }

            if (pathElements[pathElements.Length - 2] == "Lists")
            {
                documentLibraryPath = "Lists/" + documentLibraryPath;
                webPath = string.Join("/", pathElements.Where((x, i) => i < pathElements.Length - 2));
            }
            else
            {
                webPath = string.Join("/", pathElements.Where((x, i) => i < pathElements.Length - 1));
            }

            return (siteName, sitesFolderName + siteCollectionPath, webPath, documentLibraryPath);
        }
    }


}
