/*
 * Extra data for an alert's history details: the alert instance, its status, who resolved it and
 * when, and whether the current user may edit the alert.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Business.Models.AdditionalDataModels
{
    [TypeScript]
    public class AlertHistoryDetailsAdditionalData
    {
        public AlertInstanceDTO AlertInstance { get; set; }
        public AlertStatusEnum Status { get; set; }

        [TypeScriptIsNullable]
        public string ResolvedBy { get; set; }

        [TypeScriptIsNullable]
        public DateTime? ResolvedOn { get; set; }
        /// <summary>
        /// Read from AlertInstance each time; null when AlertInstance is null.
        /// </summary>
        public string ScopeName => AlertInstance?.ScopeName;

        public bool CanEditAlert { get; set; }
    }
}
