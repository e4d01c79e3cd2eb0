/*
 * Carries the values AlertsEmailTemplate writes into the alert email. Details supplies the first
 * three rendered blocks, and TotalAlertHitCount drives the "beyond first three" count.
 */
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Business.Email.Templates.Alerts.SiteAlerts.TemplateData
{
    public class AlertsEmailTemplateData
    {
        public string LogoUrl { get; set; }
        public Guid TenantGuid { get; set; }
        public string AlertType { get; set; }
        public Guid AlertInstanceId { get; set; }
        public List<AlertDetailsDataBase> Details { get; set; }
        public int TotalAlertHitCount { get; set; }
    }
}
