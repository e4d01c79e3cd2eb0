/*
 * Registered alert descriptors with display names for audit events; both stay explicitly null
 * until assigned.
 */
using MivaVex.SecurityManager.Base.Alerts;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.DTO.Alerts
{
    [TypeScriptGenerationAttribute.TypeScript]
    public class RegisteredAlertsDTO
    {
        public IEnumerable<AlertDescriptor> Alerts { get; set; } = null;
        public Dictionary<string, string> AuditEventDisplayNameDictionary { get; set; } = null;
    }
}
