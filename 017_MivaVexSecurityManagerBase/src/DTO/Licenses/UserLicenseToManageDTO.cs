using System;
using System.ComponentModel.DataAnnotations;

namespace MivaVex.SecurityManager.Base.DTO.Licenses
{
    /// <summary>
    /// Links a user to one license SKU so that license can be assigned or removed for that user.
    /// </summary>
    [TypeScriptGenerationAttribute.TypeScript]
    public class UserLicenseToManageDTO
    {
        public Guid SkuID { get; set; }
        /// <summary>
        /// office 365 id GUID
        /// </summary>
        public Guid UserGuid { get; set; }
        /// <summary>
        /// User id in the table with all Sharepoint users
        /// </summary>
        public int PrincipalId { get; set; }
        /// <summary>
        /// Display text only; the SKU and the user are identified by SkuID, UserGuid and
        /// PrincipalId.
        /// </summary>
        public string LicenseTitle { get; set; }
        public string UserDisplayName { get; set; }
    }
}
