/*
 * Audit details for a user record, adding who deleted or disabled it (by database id and name) and
 * when. Every added field is nullable, so each may be absent.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    [TypeScript]
    public class OrphanedUserAuditInfo : AuditInfo
    {
        [TypeScriptIsNullable]
        public int? DeletedByDatabaseId { get; set; }
        [TypeScriptIsNullable]
        public string DeletedBy { get; set; }
        [TypeScriptIsNullable]
        public DateTime? DeletedOn { get; set; }
        [TypeScriptIsNullable]
        public int? DisabledByDatabaseId { get; set; }
        [TypeScriptIsNullable]
        public string DisabledBy { get; set; }
        [TypeScriptIsNullable]
        public DateTime? DisabledOn { get; set; }
    }
}
