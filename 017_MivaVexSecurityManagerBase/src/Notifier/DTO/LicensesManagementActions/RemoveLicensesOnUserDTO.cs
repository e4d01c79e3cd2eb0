/*
 * Per-user entity record that adds a license title; the principal id and user display name become
 * the base EntityDTO's Id and DisplayName.
 */
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Base.Notifier.DTO.LicensesManagementActions
{
    [TypeScript]
    public class RemoveLicensesOnUserDTO : EntityDTO
    {
        public string LicenseTitle { get; set; }

        public RemoveLicensesOnUserDTO(string licenseTitle, int principalId, string userDisplayName, int index) : base(principalId, userDisplayName, index)
        {
            LicenseTitle = licenseTitle;
        }
    }
}
