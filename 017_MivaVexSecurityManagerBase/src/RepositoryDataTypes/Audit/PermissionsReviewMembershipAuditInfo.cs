/*
 * Audit details for a permissions review membership, adding the last activity and its time, each
 * paired with a title string; LastActivityOn may be null.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    [TypeScript]
    public class PermissionsReviewMembershipAuditInfo : AuditInfo
    {
        public string LastActivityTitle { get; set; }
        public string LastActivity { get; set; }
        public string LastActivityOnTitle { get; set; }
        [TypeScriptIsNullable]
        public DateTime? LastActivityOn { get; set; }
    }
}
