/*
 * Audit details for a sharing link: recent usages keyed by an int, each holding the usage time and
 * the user's display name.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    [TypeScript]
    public class SharingLinkAuditInfo : AccessLinkAuditInfo
    {
        public Dictionary<int, LinkUsageData> LastUsages { get; set; }
    }

    [TypeScript]
    public class LinkUsageData
    {
        public DateTime UsageDateTime { get; set; }
        public string UserDisplayName { get; set; }
    }
}
