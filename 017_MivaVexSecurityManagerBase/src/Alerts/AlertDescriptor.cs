/*
 * Describes one kind of alert for the TypeScript-generated client: its type, display name, scope
 * flag, category, default audit events, and whether those events may be changed.
 */
using System.Collections.Generic;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Alerts
{
    [TypeScript]
    public class AlertDescriptor
    {
        public AlertTypeEnum AlertType { get; set; }
        public string Name { get; set; }
        public AlertScopeEnum ScopeFlag { get; set; }
        public AlertCategoryEnum Category { get; set; }
        public IEnumerable<string> DefaultAuditEvents { get; set; }
        public bool AreEventsConfigurable { get; set; }
    }
}
