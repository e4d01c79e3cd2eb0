/*
 * Holds one alert definition for a tenant: its type and scope enums, who created and last changed
 * it, whether it is enabled, two JSON configuration strings, a flag value choosing which kinds of
 * users get mail, a global-scope flag, the last trigger time and a hash string. Virtual properties
 * reach the related rows: the creating and modifying principals, the tenant, an optional
 * SharePoint-object link, a connected site collection, a user principal, the mailing-list
 * principals and the trigger history.
 */
using MivaVex.SecurityManager.Base.Enums.Alerts;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class AlertInstance
    {
        /// <summary>
        /// Both collections start empty rather than null, so callers can add mailing-list
        /// principals or history entries to a new alert at once; a HashSet ignores an item equal to
        /// one it already holds.
        /// </summary>
        public AlertInstance()
        {
            AlertMailingListPrincipals = new HashSet<Principal>();
            this.AlertInstanceHistory = new HashSet<AlertInstanceHistory>();
        }

        public int Id { get; set; }
        public int TenantId { get; set; }

        public AlertTypeEnum Type { get; set; }
        public AlertScopeEnum Scope { get; set; }
        public int CreatedBy { get; set; }
        public DateTime CreatedOnUTC { get; set; }
        public int? LastModifiedBy { get; set; }
        public DateTime? LastModifiedOnUTC { get; set; }
        public bool IsEnabled { get; set; }
        public string AdditionalConfigurationJson { get; set; }
        public string MailThrottleConfigurationJson { get; set; }
        public AlertMailingUserTypeEnum AlertMailingUserTypeFlag { get; set; }
        public bool IsGlobalScope { get; set; }
        public DateTime? LastTriggeredUTC { get; set; }
        public string AlertHash { get; set; }
        public virtual Principal CreatedByPrincipal { get; set; }
        public virtual Principal ModifiedByPrincipal { get; set; }
        public virtual Tenant Tenants { get; set; }
        public virtual SpObjectAlertInstance SpObjectAlertInstance { get; set; }
        public virtual ICollection<Principal> AlertMailingListPrincipals { get; set; }
        public virtual ConnectedSiteCollection SiteAlertInstanceConnectedSiteCollections { get; set; }
        public virtual Principal UserAlertInstancePrincipal { get; set; }
        public virtual ICollection<AlertInstanceHistory> AlertInstanceHistory { get; set; }
    }
}
