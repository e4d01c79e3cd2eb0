/*
 * Pairs a SharePoint site ID with a group ID.
 */
using System;

namespace MivaVex.SecurityManager.SPO.Graph
{
    public interface ISiteDetails
    {
        Guid SiteId { get; set; }
        Guid GroupId { get; set; }
    }
}
