/*
 * Extends UserInfo with the site where the external user appears: URL, name, object ID, GUID and
 * site type.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class ExternalUsers : UserInfo
    {
        public string Url { get; set; }
        public int SpObjectID { get; set; }
        public string SiteName { get; set; }
        /// <summary>
        /// SiteID is a string, unlike the int IDs used elsewhere.
        /// </summary>
        public string SiteID { get; set; }
        public Guid SiteGuid { get; set; }
        public SiteTypeEnum SiteType { get; set; }
    }
}
