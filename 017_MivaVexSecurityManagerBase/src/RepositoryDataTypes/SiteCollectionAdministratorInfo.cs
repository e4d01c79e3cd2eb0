/*
 * Extends PrincipalInfo with the site collection this principal administers, that site's type and
 * the kind of admin role held.
 */
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes
{
    /// <summary>
    /// An administrator of one site collection.
    /// </summary>
    public class SiteCollectionAdministratorInfo : PrincipalInfo
    {
        public int SiteCollectionID { get; set; }
        public SiteTypeEnum SiteType { get; set; }
        public AdminTypeEnum AdminType { get; set; }
    }
}
