/*
 * Audit fields shared by the *AuditInfo types: who acted (title, name, database id) and when the
 * item was created, each value paired with a title string.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit
{
    [TypeScript]
    public class AuditInfo
    {
        public string ActorTitle { get; set; }
        public string Actor { get; set; }
        public int ActorDatabaseId { get; set; }
        public string CreationTitle { get; set; }
        /// <summary>
        /// CreationDate is the only nullable field here; ActorDatabaseId defaults to 0 when unset.
        /// </summary>
        [TypeScriptIsNullable]
        public DateTime? CreationDate { get; set; }
    }
}
