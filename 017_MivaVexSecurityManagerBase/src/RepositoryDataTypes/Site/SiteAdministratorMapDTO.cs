/*
 * One site-administrator row. CheckUsersAreAdministratorsResult groups these by SiteID, copies
 * Details into Name and flags sites whose row has IsSingleAdmin.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Site
{
    public class SiteAdministratorMapDTO
    {
        public int PrincipalID { get; set; }
        public int SiteID { get; set; }
        public bool IsSingleAdmin { get; set; }
        public string Details { get; set; }
        public PrincipalTypeEnum ParentPrincipalType { get; set; }
        public int ParentPrincipalId { get; set; }
    }
}
