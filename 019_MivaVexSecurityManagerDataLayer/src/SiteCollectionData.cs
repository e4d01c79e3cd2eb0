/*
 * Plain data holder for a site collection's id, URL, name, SharePoint Guid and site type.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SiteCollectionData
    {
        public int ID { get; set; }
        public string Url { get; set; }
        public string Name { get; set; }
        public System.Guid SPGuid { get; set; }
        public Base.Enums.SiteTypeEnum SiteType { get; set; }
    }
}
