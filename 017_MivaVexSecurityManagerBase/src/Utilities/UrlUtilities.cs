/*
 * SharePoint URL helpers: one strips a URL down to its path, the other derives the tenant admin
 * site URL.
 */
using System;

namespace MivaVex.SecurityManager.Base.Utilities
{
    public static class UrlUtilities
    {
        public static string GetRelativeUrl(string siteCollectionUrl)
        {
            if (string.IsNullOrEmpty(siteCollectionUrl))
                return siteCollectionUrl;
            try
            {
                var uri = new Uri(siteCollectionUrl);
                return uri.AbsolutePath;
            } 
            catch (Exception)
            {
                return siteCollectionUrl;
            }
        }

        public static string GetAdminUrl(string url)
        {
            var uri = new Uri(url);
            if (uri.Host.IndexOf("-admin.sharepoint.com", StringComparison.OrdinalIgnoreCase) != -1) return url;
            var hostName = uri.Host.Substring(0, uri.Host.IndexOf(".sharepoint.com", StringComparison.OrdinalIgnoreCase));
            if (hostName.IndexOf("-my", StringComparison.OrdinalIgnoreCase) > -1)
                hostName = hostName.Substring(0, hostName.IndexOf("-my", StringComparison.OrdinalIgnoreCase));
            var result = $"https://{hostName}-admin.sharepoint.com";
            return result;
        }
    }
}
