/*
 * Stores one email request for a tenant, holding the message data as a string, the request time
 * and a byte priority.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class EmailRequestEntry
    {
        public int Id { get; set; }
        public int TenantId { get; set; }
        public string MessageData { get; set; }
        public DateTime DateRequested { get; set; }
        public byte Priority { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}
