/*
 * Synchronous licensing contract: activation with name, email, key, company and an optional
 * computer id, deactivation, and a check-and-update of the license.
 */
using MivaVex.SecurityManager.Base.DTO;

namespace MivaVex.SecurityManager.Business.Services.Contracts
{
    public interface ILicensingService
    {
        ActivationResultDTO ActivateProduct(string name, string email, string key, string company, string computerId = "");
        LicenseDeactivationDTO DeactivateProduct();
        void CheckAndUpdateExistingLicense();
    }
}
