/*
 * Pairs a site ID and a principal ID with the site's type; it has no custom equality.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Tasks
{
    public class PermissionsReviewSitePrincipalsEntry
    {
        public int SiteID { get; set; }

        public int PrincipalID { get; set; }

        public SiteTypeEnum Type { get; set; }
    }
}
