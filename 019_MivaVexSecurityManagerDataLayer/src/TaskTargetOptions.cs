/*
 * Per-tenant entity holding a category id, a short target type code and a parameters string, with
 * a link to its tenant.
 */
namespace MivaVex.SecurityManager.DataLayer
{
    public class TaskTargetOptions
    {
        public int TenantId { get; set; }
        public int CategoryId { get; set; }
        public short TargetType { get; set; }
        public string TargetParameters { get; set; }
    
        public virtual Tenant Tenant { get; set; }
    }
}
