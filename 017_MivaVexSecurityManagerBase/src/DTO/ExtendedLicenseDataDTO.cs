/*
 * Adds the count of licensed tenant users to all the fields inherited from LicenseDataDTO.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.DTO
{
    [TypeScript]
    public class ExtendedLicenseDataDTO: LicenseDataDTO
    {
        public int NumberOfLicensedTenantUsers { get; set; }
    }
}
