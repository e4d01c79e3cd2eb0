/*
 * Extends the site alert instance with the SharePoint object it targets: the object's Id, name,
 * GUID, URL, type Id and optional list template type Id.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.Alerts.Instances
{
    public class SpObjectAlertInstanceEntry : SiteAlertInstanceEntry
    {
        public int SpObjectId { get; set; }
        public string SpObjectName { get; set; }
        public Guid SPGuid { get; set; }
        public int SPObjectTypeID { get; set; } //SPObjectType
        public string SpObjectUrl { get; set; }
        public int? ListTemplateTypeID { get; set; }
    }
}
