namespace MivaVex.Point.Voyager.Dtos
{
    /// <summary>
    /// Represents SharePoint site content activity, where the object ID can represent a list, web, document library, etc.
    /// </summary>
    public class SharePointSiteContentActivity
    {
        /// <summary>
        /// The object ID. Can represent a list, web, document library, etc.
        /// </summary>
        public string ObjectId { get; set; }

        /// <summary>
        /// The number of unique visitors.
        /// </summary>
        public int UniqueVisitors { get; set; }

        /// <summary>
        /// The number of hits.
        /// </summary>
        public int Hits { get; set; }
    }
}
