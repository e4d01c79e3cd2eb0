/*
 * Alert instance bound to a site, adding its Id, name, URL and type plus optional site, group and
 * team identifiers; TeamGuid is a string.
 */
using System;

namespace MivaVex.SecurityManager.Base.Alerts.Instances
{
    public class SiteAlertInstanceEntry : AlertInstanceEntry
    {
        public int SiteId { get; set; }
        public Guid? SiteGuid { get; set; }
        public Guid? GroupGuid { get; set; }
        public string TeamGuid { get; set; }
        public int? SiteType { get; set; }
        public string SiteName { get; set; }
        public string SiteUrl { get; set; }
    }
}
