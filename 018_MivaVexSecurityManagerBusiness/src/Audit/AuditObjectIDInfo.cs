/*
 * Holds an audited object's optional site and group GUIDs and a string audit identifier.
 */
using System;

namespace MivaVex.SecurityManager.Business.Audit
{
    public class AuditObjectIDInfo
    {
        public Guid? SiteGuid { get; set; }
        
        public Guid? GroupID { get; set; }
        
        public string TeamsAuditID { get; set; }
    }
}
