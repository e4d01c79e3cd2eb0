using System;
using MivaVex.SecurityManager.SPO;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Site collection info event arguments.
    /// </summary>
    public class SiteCollectionInfoEventArgs : EventArgs
    {
        /// <summary>
        /// Site collection information.
        /// </summary>
        public ConnectedSiteCollectionInfo SiteCollectionInfo { get; set; }
    }
}
