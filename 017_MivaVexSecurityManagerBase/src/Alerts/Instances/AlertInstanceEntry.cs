/*
 * Base record of a tenant's configured alert instance, with creation and modification fields, an
 * enabled flag, and the additional and mail throttle configurations kept as JSON strings for
 * BaseAlertConfiguration.GetConfigurationFromJson to turn into typed objects.
 */
using System;

namespace MivaVex.SecurityManager.Base.Alerts.Instances
{
    public class AlertInstanceEntry
    {
        public int Id { get; set; }
        public int TenantId { get; set; }
        public int Type { get; set; }
        public int Scope { get; set; }
        public int CreatedById { get; set; }
        public string CreatedBy { get; set; }
        public DateTime CreatedOnUTC { get; set; }
        public int? LastModifiedById { get; set; }
        public string LastModifiedBy { get; set; }
        public DateTime? LastModifiedOnUTC { get; set; }
        public DateTime? LastTriggeredUTC { get; set; }
        public bool IsEnabled { get; set; }
        public string AdditionalConfigurationJson { get; set; }
        public string MailThrottleConfigurationJson { get; set; }
        public int AlertMailingUserTypeFlag { get; set; }
    }
}
