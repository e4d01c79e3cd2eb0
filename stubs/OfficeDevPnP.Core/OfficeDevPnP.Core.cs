// Stand-in for OfficeDevPnP.Core (the SharePoint PnP core library), which no registry here serves.
// The README names it. Holds the authentication manager, the context token reader and the web property-bag extensions that
// the callers use.
using System;
using System.Security.Cryptography.X509Certificates;
using Microsoft.IdentityModel.Clients.ActiveDirectory;
using Microsoft.SharePoint.Client;

namespace OfficeDevPnP.Core
{
    public enum AzureEnvironment
    {
        Production = 0,
        PPE = 1,
        China = 2,
        Germany = 3,
        USGovernment = 4
    }

    public class AuthenticationManager
    {
        /// <summary>Login endpoint of each Azure environment.</summary>
        public string GetAzureADLoginEndPoint(AzureEnvironment environment)
        {
            switch (environment)
            {
                case AzureEnvironment.PPE: return "https://login.windows-ppe.net";
                case AzureEnvironment.China: return "https://login.chinacloudapi.cn";
                case AzureEnvironment.Germany: return "https://login.microsoftonline.de";
                case AzureEnvironment.USGovernment: return "https://login.microsoftonline.us";
                default: return "https://login.microsoftonline.com";
            }
        }

        /// <summary>A context for the site that, before each request, takes an app-only token for
        /// the site's host from Azure AD with the application's certificate and sends it as the
        /// bearer.</summary>
        public ClientContext GetAzureADAppOnlyAuthenticatedContext(string siteUrl, string clientId, string tenant,
            X509Certificate2 certificate, AzureEnvironment environment = AzureEnvironment.Production)
        {
            var clientContext = new ClientContext(siteUrl);
            var authContext = new AuthenticationContext($"{GetAzureADLoginEndPoint(environment)}/{tenant}");
            var clientAssertionCertificate = new ClientAssertionCertificate(clientId, certificate);
            var host = new Uri(siteUrl);
            var resource = $"{host.Scheme}://{host.DnsSafeHost}";
            clientContext.ExecutingWebRequest += (sender, args) =>
            {
                var result = authContext.AcquireTokenAsync(resource, clientAssertionCertificate).GetAwaiter().GetResult();
                args.WebRequestExecutor.RequestHeaders["Authorization"] = "Bearer " + result.AccessToken;
            };
            return clientContext;
        }
    }
}

namespace OfficeDevPnP.Core.Extensions { internal static class NamespaceMarker { } }
namespace OfficeDevPnP.Core.Utilities { internal static class NamespaceMarker { } }
namespace OfficeDevPnP.Core.Utilities.Async { internal static class NamespaceMarker { } }

namespace Microsoft.SharePoint.Client
{
    public static class ClientContextExtensions
    {
        /// <summary>The bearer token the context's request handlers put on a request to the site,
        /// or null when they put none: the handlers run on an executor for the site, as before a
        /// request is sent.</summary>
        public static string GetAccessToken(this ClientRuntimeContext clientContext)
        {
            using (var executor = clientContext.WebRequestExecutorFactory.CreateWebRequestExecutor(clientContext, clientContext.Url.TrimEnd('/') + "/_vti_bin/client.svc/ProcessQuery"))
            {
                clientContext.OnExecutingWebRequest(new WebRequestEventArgs(executor));
                var authorization = executor.RequestHeaders["Authorization"];
                return string.IsNullOrEmpty(authorization) ? null : authorization.Replace("Bearer ", string.Empty);
            }
        }
    }

    public static class WebExtensions
    {
        /// <summary>The web's property bag value for the key, or the default when the bag lacks it.</summary>
        public static string GetPropertyBagValueString(this Web web, string key, string defaultValue)
        {
            web.Context.Load(web, w => w.AllProperties);
            web.Context.ExecuteQuery();
            return web.AllProperties.FieldValues.TryGetValue(key, out var value) ? value as string ?? defaultValue : defaultValue;
        }

        /// <summary>Takes the key out of the web's property bag and saves the web.</summary>
        public static void RemovePropertyBagValue(this Web web, string key)
        {
            web.Context.Load(web, w => w.AllProperties);
            web.Context.ExecuteQuery();
            if (web.AllProperties.FieldValues.ContainsKey(key))
            {
                web.AllProperties[key] = null;
                web.AllProperties.FieldValues.Remove(key);
                web.Update();
                web.Context.ExecuteQuery();
            }
        }
    }
}

namespace Microsoft.SharePoint.Client
{
    using System.Linq.Expressions;
    using Microsoft.Online.SharePoint.TenantAdministration;
    using Microsoft.Online.SharePoint.TenantManagement;

    public static class ClientObjectExtensions
    {
        /// <summary>Loads the named properties of the object when they are not there yet.</summary>
        public static void EnsureProperties<T>(this T clientObject, params Expression<Func<T, object>>[] propertySelector) where T : ClientObject
        {
            clientObject.Context.Load(clientObject, propertySelector);
            clientObject.Context.ExecuteQuery();
        }
    }

    public static class TenantExtensions
    {
        /// <summary>Sets the given properties of the site; those left null stay as they are.</summary>
        public static void SetSiteProperties(this Tenant tenant, string siteFullUrl, string title = null, bool? allowSelfServiceUpgrade = null,
            SharingCapabilities? sharingCapability = null, long? storageMaximumLevel = null, long? storageWarningLevel = null,
            double? userCodeMaximumLevel = null, double? userCodeWarningLevel = null, int? localeId = null, bool? noScriptSite = null, bool wait = true)
        {
            var properties = tenant.GetSitePropertiesByUrl(siteFullUrl, true);
            if (title != null) properties.Title = title;
            if (sharingCapability.HasValue) properties.SharingCapability = sharingCapability.Value;
            if (storageMaximumLevel.HasValue) properties.StorageMaximumLevel = storageMaximumLevel.Value;
            if (storageWarningLevel.HasValue) properties.StorageWarningLevel = storageWarningLevel.Value;
            if (noScriptSite.HasValue) properties.DenyAddAndCustomizePages = noScriptSite.Value;
        }

        public static void SetSiteLockState(this Tenant tenant, string siteFullUrl, SiteLockState lockState, bool wait = false)
        {
            tenant.GetSitePropertiesByUrl(siteFullUrl, false).LockState = lockState.ToString();
        }

        /// <summary>Removes the site; with the recycle bin skipped it is gone for good.</summary>
        public static bool DeleteSiteCollection(this Tenant tenant, string siteFullUrl, bool useRecycleBin)
        {
            tenant.RemoveSite(siteFullUrl);
            if (!useRecycleBin) tenant.RemoveDeletedSite(siteFullUrl);
            return true;
        }
    }
}
