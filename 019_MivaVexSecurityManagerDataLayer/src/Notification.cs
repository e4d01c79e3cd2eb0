/*
 * Records one tenant notification with its state, type, request time, content, retry count, error
 * text and aggregate version, and links it to its Tenant.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Notification
    {
        public int ID { get; set; }
        public int TenantID { get; set; }
        /// <summary>
        /// State and Type are plain ints, so the type puts no limit on their values.
        /// </summary>
        public int State { get; set; }
        public int Type { get; set; }
        public System.DateTime RequestedOn { get; set; }
        public string Content { get; set; }
        public int RetryCount { get; set; }
        public string ErrorMsg { get; set; }
        public int AggregateVersion { get; set; }
    
        public virtual Tenant Tenant { get; set; }
    }
}
