/*
 * Logs, per tenant and send time, how many emails went out and a byte-coded email mode.
 */
using System;

namespace MivaVex.SecurityManager.DataLayer
{
    public class EmailSenderLog
    {
        public int TenantId { get; set; }
        public DateTime TimeSent { get; set; }
        public int EmailsSent { get; set; }
        public byte EmailMode { get; set; }

        public virtual Tenant Tenant { get; set; }
    }
}
