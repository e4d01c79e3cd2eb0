/*
 * One history entry of a triggered alert, with who performed it, when it triggered, its status and
 * its resolution. Derived classes add the resource the alert concerns: a site, a SharePoint object
 * inside a site, or a user.
 */
using System;
using MivaVex.SecurityManager.Base.Enums.Alerts;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    public class AlertHistoryDTO
    {
        public Guid Id { get; set; }
        public int AlertInstanceId { get; set; }

        public AlertTypeEnum AlertType { get; set; }
        public AlertScopeEnum AlertScope { get; set; }
        public string PerformedByUsername { get; set; }
        public int? PerformedByPrincipalId { get; set; }
        public string PerformedByDisplayName { get; set; }
        public DateTime PerformedOnUTC { get; set; }
        public DateTime TriggeredOnUTC { get; set; }
        public AlertStatusEnum Status { get; set; }
        /// <summary>
        /// Not nullable, unlike ResolvedOnUTC, so an entry that was never resolved holds the
        /// default 0 here unless a value is set.
        /// </summary>
        public int ResolvedByPrincipalId { get; set; }
        public string ResolvedByDisplayName { get; set; }
        public DateTime? ResolvedOnUTC { get; set; }
        public string Comment { get; set; }
        public bool IsEmailSent { get; set; }
    }

    public class SiteAlertHistoryDTO : AlertHistoryDTO
    {
        public int SiteId { get; set; }
        public Enums.SiteTypeEnum? SiteType { get; set; }
        public string SiteName { get; set; }
    }

    /// <summary>
    /// Inherits the site fields, so an object entry carries both its site and the object itself.
    /// </summary>
    public class SpObjectAlertHistoryDTO : SiteAlertHistoryDTO
    {
        public int SpObjectId { get; set; }
        public string SpObjectName { get; set; }
        public Enums.SPO.SharePointObjectTypeEnum SharePointObjectType { get; set; }
        public Enums.SPO.SharePointListTemplateTypeEnum? ListTemplateType { get; set; }
    }

    /// <summary>
    /// User-scoped entries, where the sign-in and deleted states are nullable and can therefore be
    /// unknown.
    /// </summary>
    public class UserAlertHistoryDTO : AlertHistoryDTO
    {
        public int UserId { get; set; }
        public string UserDisplayName { get; set; }
        public Enums.PrincipalTypeEnum PrincipalType { get; set; }
        public bool IsExternalUser { get; set; }
        public bool? IsSignInEnabled { get; set; }
        public bool? IsDeleted { get; set; }
    }
}
