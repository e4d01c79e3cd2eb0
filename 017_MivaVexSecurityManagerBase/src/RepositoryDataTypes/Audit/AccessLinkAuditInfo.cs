/*
 * Access-link audit details: a label for recent usages, plus the list of recent usage times for
 * anonymous links. Both types are tagged [TypeScript] and extend AuditInfo.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    [TypeScript]
    public class AccessLinkAuditInfo : AuditInfo
    {
        public string LastUsagesTitle { get; set; }
    }

    [TypeScript]
    public class AnonymousLinkAuditInfo : AccessLinkAuditInfo
    {
        public System.Collections.Generic.List<System.DateTime> LastUsages { get; set; }
    }
}
