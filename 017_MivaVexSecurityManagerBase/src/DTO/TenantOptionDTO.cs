/*
 * One stored option value for a tenant, with both ids.
 */
namespace MivaVex.SecurityManager.Base.DTO
{
    public class TenantOptionDTO
    {
        public int TenantOptionID { get; set; }

        public int TenantID { get; set; }

        public string OptionValue { get; set; }
    }
}
