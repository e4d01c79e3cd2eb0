/*
 * Pairs a principal ID with one license name.
 */
namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class UserLicenseInfo
    {
        public int PrincipalID { get; set; }
        public string LicenseName { get; set; }
    }
}
