/*
 * Entity for a license SKU that a tenant subscribes to, keyed by a string ID alongside the Guid
 * SkuID. It has nullable unit counts, nullable list and custom prices, and the principal license
 * rows that use it.
 */
using System;
using System.Collections.Generic;

namespace MivaVex.SecurityManager.DataLayer
{
    public class SubscribedSKUs
    {
        public SubscribedSKUs()
        {
            // Starts empty so license rows can be attached before saving.
            this.Principals_Licenses = new HashSet<Principals_Licenses>();
        }
    
        public string ID { get; set; }
        public System.Guid SkuID { get; set; }
        public int TenantID { get; set; }
        public string SkuPartNumber { get; set; }
        public string DisplayName { get; set; }
        public string CapabilityStatus { get; set; }
        public string AppliesTo { get; set; }
        public Nullable<int> ConsumedUnits { get; set; }
        public Nullable<int> PrepaidUnitsEnabled { get; set; }
        public Nullable<int> PrepaidUnitsSuspended { get; set; }
        public Nullable<int> PrepaidUnitsWarning { get; set; }
        /// <summary>
        /// Both prices are nullable doubles, so a SKU may carry no list price, no custom price, or
        /// neither.
        /// </summary>
        public Nullable<double> LicensePrice { get; set; }
        public Nullable<double> CustomLicensePrice { get; set; }
    
        public virtual ICollection<Principals_Licenses> Principals_Licenses { get; set; }
        public virtual Tenant Tenant { get; set; }
    }
}
