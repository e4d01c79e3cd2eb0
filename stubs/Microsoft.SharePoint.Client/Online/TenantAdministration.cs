// Stand-in for Microsoft.Online.SharePoint.TenantAdministration and .TenantManagement of the
// SharePoint Online client object model, which no registry here serves. The README names it.
// A Tenant holds the values set on it and the sites it knows, one store per admin URL, since
// callers make a new Tenant object for each call.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint.Client;

namespace Microsoft.Online.SharePoint.TenantManagement
{
    public enum SharingCapabilities
    {
        Disabled = 0,
        ExternalUserSharingOnly = 1,
        ExternalUserAndGuestSharing = 2,
        ExistingExternalUserSharingOnly = 3
    }

    public enum PersonalSiteFilter { UseServerDefault = 0, Include = 1, Exclude = 2 }
}

namespace Microsoft.Online.SharePoint.TenantAdministration.Internal
{
    /// <summary>Marks the namespace; the callers name nothing in it.</summary>
    internal static class NamespaceMarker { }
}

namespace Microsoft.Online.SharePoint.TenantAdministration
{
    using Microsoft.Online.SharePoint.TenantManagement;

    public class Tenant : ClientObject
    {
        private static readonly ConcurrentDictionary<string, TenantStore> _stores = new ConcurrentDictionary<string, TenantStore>(StringComparer.OrdinalIgnoreCase);
        private readonly TenantStore _store;

        public Tenant(ClientRuntimeContext context) : base(context, null)
        {
            _store = _stores.GetOrAdd(context.Url.TrimEnd('/'), _ => new TenantStore());
        }

        public SharingCapabilities SharingCapability { get => _store.SharingCapability; set => _store.SharingCapability = value; }
        public SharingCapabilities ODBSharingCapability { get => _store.ODBSharingCapability; set => _store.ODBSharingCapability = value; }
        public long StorageQuota { get => _store.StorageQuota; set => _store.StorageQuota = value; }

        /// <summary>The sites this tenant holds.</summary>
        public IList<SiteProperties> Sites => _store.Sites;
        public IList<SPOTenantWebTemplate> WebTemplates => _store.WebTemplates;
        public IList<HubSiteProperties> HubSites => _store.HubSites;

        private SiteProperties find(string url)
            => _store.Sites.FirstOrDefault(s => string.Equals(s.Url?.TrimEnd('/'), url?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
               ?? throw new ServerException($"Cannot get site {url}.", "Microsoft.Online.SharePoint.Common.SpoNoSiteException", -2147024809);

        /// <summary>
        /// This stub ignores includeDetail and returns the stored object at once, throwing
        /// immediately for an unknown URL. In SharePoint Online the properties load only on
        /// ExecuteQuery, and includeDetail chooses whether detailed properties are fetched.
        /// </summary>
        public SiteProperties GetSitePropertiesByUrl(string url, bool includeDetail) => find(url);

        public Site GetSiteByUrl(string url)
        {
            var props = find(url);
            return new Site(Context, null) { Url = props.Url, Id = props.SiteId };
        }

        public SPOSitePropertiesEnumerable GetSitePropertiesFromSharePointByFilters(SPOSitePropertiesEnumerableFilter filter)
        {
            const int pageSize = 300;
            int start = string.IsNullOrEmpty(filter.StartIndex) ? 0 : int.Parse(filter.StartIndex);
            // This stub ignores the filter's Filter and IncludeDetail values and matches only on
            // personal-site URLs and template. SharePoint Online applies Filter as a query over
            // site properties.
            var matching = _store.Sites.Where(s => filter.IncludePersonalSite == PersonalSiteFilter.Include
                                                  || s.Url == null || s.Url.IndexOf("/personal/", StringComparison.OrdinalIgnoreCase) < 0)
                                       .Where(s => string.IsNullOrEmpty(filter.Template) || string.Equals(s.Template, filter.Template, StringComparison.OrdinalIgnoreCase))
                                       .ToList();
            var page = new SPOSitePropertiesEnumerable(Context);
            foreach (var site in matching.Skip(start).Take(pageSize)) page.AddItem(site);
            page.NextStartIndexFromSharePoint = start + pageSize < matching.Count ? (start + pageSize).ToString() : null;
            return page;
        }

        public SPOTenantWebTemplateCollection GetSPOTenantAllWebTemplates()
        {
            var templates = new SPOTenantWebTemplateCollection(Context);
            foreach (var template in _store.WebTemplates) templates.AddItem(template);
            return templates;
        }

        public HubSiteProperties GetHubSitePropertiesById(Guid hubSiteId)
            => _store.HubSites.FirstOrDefault(h => h.ID == hubSiteId)
               ?? throw new ServerException($"Hub site {hubSiteId} not found.", "System.IO.FileNotFoundException", -2147024894);

        /// <summary>
        /// In SharePoint Online this call is queued until ExecuteQuery. This stub changes the admin
        /// list at once.
        /// </summary>
        public SpoOperation SetSiteAdmin(string siteUrl, string loginName, bool isSiteAdmin)
        {
            var admins = find(siteUrl).SiteAdmins;
            if (isSiteAdmin) { if (!admins.Contains(loginName, StringComparer.OrdinalIgnoreCase)) admins.Add(loginName); }
            else admins.RemoveAll(a => string.Equals(a, loginName, StringComparison.OrdinalIgnoreCase));
            return new SpoOperation(Context) { IsComplete = true };
        }

        /// <summary>
        /// This stub moves the site to the deleted list at once and always returns a completed
        /// operation. In SharePoint Online the removal runs only after ExecuteQuery and may still
        /// be in progress, so callers reload the operation until IsComplete, waiting
        /// PollingInterval between checks.
        /// </summary>
        public SpoOperation RemoveSite(string siteUrl)
        {
            var site = find(siteUrl);
            _store.Sites.Remove(site);
            _store.DeletedSites.Add(site);
            return new SpoOperation(Context) { IsComplete = true };
        }

        public SpoOperation RemoveDeletedSite(string siteUrl)
        {
            _store.DeletedSites.RemoveAll(s => string.Equals(s.Url?.TrimEnd('/'), siteUrl?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase));
            return new SpoOperation(Context) { IsComplete = true };
        }

        public SpoOperation RestoreDeletedSite(string siteUrl)
        {
            var site = _store.DeletedSites.FirstOrDefault(s => string.Equals(s.Url?.TrimEnd('/'), siteUrl?.TrimEnd('/'), StringComparison.OrdinalIgnoreCase))
                       ?? throw new ServerException($"Deleted site {siteUrl} not found.", "Microsoft.Online.SharePoint.Common.SpoNoSiteException", -2147024809);
            _store.DeletedSites.Remove(site);
            _store.Sites.Add(site);
            return new SpoOperation(Context) { IsComplete = true };
        }

        private class TenantStore
        {
            public SharingCapabilities SharingCapability;
            public SharingCapabilities ODBSharingCapability;
            public long StorageQuota;
            public readonly List<SiteProperties> Sites = new List<SiteProperties>();
            public readonly List<SiteProperties> DeletedSites = new List<SiteProperties>();
            public readonly List<SPOTenantWebTemplate> WebTemplates = new List<SPOTenantWebTemplate>();
            public readonly List<HubSiteProperties> HubSites = new List<HubSiteProperties>();
        }
    }

    public class SpoOperation : ClientObject
    {
        public SpoOperation(ClientRuntimeContext context) : base(context, null) { }
        public bool IsComplete { get; set; }
        public int PollingInterval { get; set; }
    }

    public class SiteProperties : ClientObject
    {
        public SiteProperties() : base(null, null) { }
        public SiteProperties(ClientRuntimeContext context) : base(context, null) { }
        public string Url { get; set; }
        public Guid SiteId { get; set; }
        public string Title { get; set; }
        public string Owner { get; set; }
        public string OwnerEmail { get; set; }
        public string Template { get; set; }
        public string Status { get; set; } = "Active";
        public string LockState { get; set; } = "Unlock";
        public long StorageWarningLevel { get; set; }
        public long StorageMaximumLevel { get; set; }
        public long StorageUsage { get; set; }
        public DateTime LastContentModifiedDate { get; set; }
        public SharingCapabilities SharingCapability { get; set; }
        public bool DenyAddAndCustomizePages { get; set; }
        public List<string> SiteAdmins { get; } = new List<string>();
    }

    public class SPOSitePropertiesEnumerable : ClientObjectCollection<SiteProperties>
    {
        public SPOSitePropertiesEnumerable(ClientRuntimeContext context) : base(context, null) { }
        public string NextStartIndexFromSharePoint { get; set; }
    }

    public class SPOSitePropertiesEnumerableFilter
    {
        public PersonalSiteFilter IncludePersonalSite { get; set; }
        public string StartIndex { get; set; }
        public bool IncludeDetail { get; set; }
        public string Filter { get; set; }
        public string Template { get; set; }
    }

    public class SPOTenantWebTemplate : ClientObject
    {
        public SPOTenantWebTemplate() : base(null, null) { }
        public string Name { get; set; }
        public string Title { get; set; }
    }

    public class SPOTenantWebTemplateCollection : ClientObjectCollection<SPOTenantWebTemplate>
    {
        public SPOTenantWebTemplateCollection(ClientRuntimeContext context) : base(context, null) { }
    }

    public class HubSiteProperties : ClientObject
    {
        public HubSiteProperties() : base(null, null) { }
        public Guid ID { get; set; }
        public Guid SiteId { get; set; }
        public string SiteUrl { get; set; }
        public string Title { get; set; }
    }

    public enum SiteLockState { Unlock = 0, NoAdditions = 1, ReadOnly = 2, NoAccess = 3 }
}
