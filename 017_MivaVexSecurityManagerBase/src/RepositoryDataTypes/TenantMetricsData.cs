/*
 * Plain counters for one tenant: one licensed-user total per plan field, then site counts; every
 * field is a non-nullable int, so a count that was never filled reads as 0, not as missing.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// Licensed-user counts per plan and site counts of one tenant.
    /// </summary>
    public class TenantMetricsData
    {
        public int E1LicensedUsers { get; set; }
        public int E3LicensedUsers { get; set; }
        public int E5LicensedUsers { get; set; }
        public int AADP1LicensedUsers { get; set; }
        public int AADP2LicensedUsers { get; set; }
        public int A1LicensedUsers { get; set; }
        public int A3LicensedUsers { get; set; }
        public int A5LicensedUsers { get; set; }
        public int F1LicensedUsers { get; set; }
        public int O365F3LicensedUsers { get; set; }
        public int M365F3LicensedUsers { get; set; }
        public int Sites { get; set; }
        public int PrivateChannelSites { get; set; }
    }
}
