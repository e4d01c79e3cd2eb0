/*
 * SharePoint file audit record that adds the site URL, the source and destination relative URLs
 * and the destination file name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    public class SharePointFileAuditData : SharePointBaseAuditData
    {
        public string SiteUrl { get; set; }
        public string SourceRelativeUrl { get; set; }
        public string DestinationRelativeUrl { get; set; }
        public string DestinationFileName { get; set; }
    }
}
