using MivaVex.SecurityManager.SPO.Model;

namespace MivaVex.SecurityManager.Business.SharePoint.Crawling
{
    /// <summary>
    /// Argument class for <see cref="CrawlingEventArgs"/>
    /// </summary>
    public class SpObjectCrawlingEventArgs : CrawlingEventArgs
    {
        /// <summary>
        /// Object being processed while sharepoint crawling
        /// </summary>
        public ClientSecurableObject SpDocKitSpObject { get; private set; }

        public int DatabaseId { get; }

        /// <summary>
        /// Constructor
        /// </summary>
        public SpObjectCrawlingEventArgs(ClientSecurableObject spObject, int? databaseId)
        {
            SpDocKitSpObject = spObject;
            // A null database id is stored as -1, so handlers test for -1 instead of null.
            DatabaseId = databaseId ?? -1;
        }
    }
}
