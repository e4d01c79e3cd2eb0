/*
 * Links a principal in a tenant to a license SKU identified by a Guid, with navigations to the
 * principal, the tenant and the subscribed SKUs entry.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity.Spatial;

namespace MivaVex.SecurityManager.DataLayer
{
    public partial class Principals_Licenses
    {
        public int TenantID { get; set; }
        public int PrincipalId { get; set; }
        public System.Guid SkuID { get; set; }

        public virtual Principal Principal { get; set; }
        public virtual Tenant Tenant { get; set; }
        public virtual SubscribedSKUs SubscribedSKUs { get; set; }
    }
}
