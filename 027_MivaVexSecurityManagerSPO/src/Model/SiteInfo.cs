/*
 * Carries a site's title, owner, URL, storage figures, last content change and sharing setting as
 * settable properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Model
{
    public class SiteInfo
    {
        public string Title { get; set; }

        public string Owner { get; set; }

        public string OwnerEmail { get; set; }

        public string Url { get; set; }

        public long StorageWarningMB { get; set; }

        public long StorageUsageMaxMB { get; set; }

        /// <summary>
        /// Not nullable, so an unset value stays DateTime.MinValue.
        /// </summary>
        public DateTime LastContentModifiedDate { get; set; }

        public int SharingCapability { get; set; }
    }
}
