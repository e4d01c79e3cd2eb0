/*
 * Audit log row: time, optional user id, action id, target and details text, item guid and site
 * id.
 */
using System;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class SecurityAuditLogEntry
    {
        public DateTime Time { get; set; }
        
        public int? UserId { get; set; }
        
        public int ActionID { get; set; }
        
        public string Target { get; set; }
        
        public string Details { get; set; }
        
        public Guid ItemSPGuid { get; set; }
        
        public int SiteID { get; set; }
    }
}
