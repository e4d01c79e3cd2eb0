/*
 * Row type for one licensed user, with directory details such as manager, department, country,
 * sign-in and deletion flags, and the license title, status and SKU the user holds. It carries no
 * logic.
 */
using System;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Licenses
{
    public class LicensedInactiveUserObjectEntry
    {
        public int PrincipalId { get; set; }
        public string DisplayName { get; set; }
        public bool IsExternalUser { get; set; }
        public bool? SignInEnabled { get; set; }
        public bool? IsDeleted { get; set; }
        public string Email { get; set; }
        public int? ManagerId { get; set; }
        public string Manager { get; set; }
        public Guid UserGuid { get; set; }
        public string LicenseTitle { get; set; }
        public string LicenseStatus { get; set; }
        /// <summary>
        /// Null means no last sign-in time was supplied, not a zero date.
        /// </summary>
        public DateTime? LastLoggedIn { get; set; }
        public string Department { get; set; }
        public string Country { get; set; }
        public Guid SkuId { get; set; }
    }

}
