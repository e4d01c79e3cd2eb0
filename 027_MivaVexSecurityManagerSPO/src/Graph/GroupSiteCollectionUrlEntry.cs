/*
 * Plain data holder pairing a group id with its site's URL, id, nullable state and group-connected
 * flag.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public class GroupSiteCollectionUrlEntry : ISiteDetails
    {
        public Guid GroupId { get; set; }
        public string SiteUrl { get; set; }
        public Guid SiteId { get; set; }
        public int? State { get; set; }
        public bool IsGroupConnected { get; set; }
    }
}
