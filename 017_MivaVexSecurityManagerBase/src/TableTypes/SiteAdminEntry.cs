/*
 * Immutable row of site id, principal id and admin type, with the type stored as the enum's
 * integer value.
 */
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.TableTypes
{
    public class SiteAdminEntry
    {
        public int SiteID { get; }
        public int PrincipalID { get; }
        public int AdminType { get; }

        /// <summary>
        /// When the third argument is omitted, the row records SiteAdministratorGroup.
        /// </summary>
        public SiteAdminEntry(int siteId, int principalId, AdminTypeEnum adminType = AdminTypeEnum.SiteAdministratorGroup)
        {
            SiteID = siteId;
            PrincipalID = principalId;
            AdminType = (int)adminType;
        }
    }
}
