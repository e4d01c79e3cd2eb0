/*
 * One admin entry for a site collection: the site, the admin principal's identity and contact
 * fields, principal and admin type, and nullable SharePoint ID, deletion and enabled flags.
 */
using System;
using MivaVex.SecurityManager.Base.Enums;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Principal
{
    public class SiteAdminsDTO 
    {
        public int SiteCollectionID { get; set; }
        public string SiteCollection { get; set; }
        public int PrincipalID { get; set; }
        public string DisplayName { get; set; }
        public string Name { get; set; }
        public string Email { get; set; }
        public PrincipalTypeEnum PrincipalType { get; set; }
        public AdminTypeEnum AdminType { get; set; }
        public Guid? SharePointID { get; set; }
        /// <summary>
        /// IsDeleted and AccountEnabled are nullable, so a missing value stays null instead of
        /// reading as false.
        /// </summary>
        public bool? IsDeleted { get; set; } 
        public bool? AccountEnabled { get; set; }

    }
}
