/*
 * Activates, deactivates and refreshes the product license. Each operation calls the security
 * service manager, applies any returned license string through LicenseManager, and then clears the
 * settings cache so later reads see the new license state. Activation turns every outcome,
 * including network and other exceptions, into an ActivationResultDTO instead of throwing.
 * Deactivation runs the local cleanup and cache clear whatever the remote result. The status check
 * does nothing when L.No is zero, stops with a warning when the service status is not Ok, and
 * otherwise refreshes or deletes according to the reported LicenseStatus.
 */
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.DTO;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Activation;
using MivaVex.SecurityManager.Business.Properties;
using MivaVex.SecurityManager.Business.Services.Contracts;
using DeactivationStatusEnum = MivaVex.SecurityManager.Business.SecurityService.DeactivationStatusEnum;
using LicenseStatusEnum = MivaVex.SecurityManager.Business.SecurityService.LicenseStatusEnum;
using SecurityStatusEnum = MivaVex.SecurityManager.Business.SecurityService.SecurityStatus;
namespace MivaVex.SecurityManager.Business.Services.Implementations
{
    public class LicensingService : ILicensingService
    {
        private readonly ISecurityServiceManager _securityServiceManager;
        private readonly ISettingsService _settingsService;

        public LicensingService(ISecurityServiceManager securityServiceManager, ISettingsService settingsService)
        {
            _securityServiceManager = securityServiceManager;
            _settingsService = settingsService;
        }

        /// <summary>
        /// The key is trimmed before it is sent. A null key throws on Trim, which the general catch
        /// turns into the unexpected-error message.
        /// </summary>
        public ActivationResultDTO ActivateProduct(string name, string email, string key, string company, string computerId = "")
        {
            string message;
            try
            {
                var info = _securityServiceManager.GenerateLicense(name,
                                                                   email,
                                                                   key.Trim(),
                                                                   company,
                                                                   computerId);

                switch (info.SecurityStatus)
                {
                    case SecurityStatusEnum.Ok:
                        // Success needs both a remote Ok status and a license string that
                        // LicenseManager accepts. If the local step fails, the message comes from
                        // LicenseManager.ErrorMessage instead.
                        if (LicenseManager.ActivateWithLicenseString(info.License))
                        {
                            // Owner data is recorded only after the license has been applied
                            // locally.
                            trackLicenseOwnerData(info.BillingContactId, info.DeliveryContactId, info.OrderRefNumber);

                            _settingsService.ClearCache();
                            return new ActivationResultDTO
                                   {
                                       IsActivated = true,
                                       Message = string.Format(Resources.Licensing_ActivationSuccess, AppConstants.ApplicationName)
                                   };
                        }

                        trackFailedActivation(LicenseManager.ErrorMessage);
                        message = LicenseManager.ErrorMessage;
                        break;
                    default:
                        // For any status other than Ok, the message is the resource text, a space,
                        // and the service's description.
                        message = Resources.Licensing_ActivationError + " " + info.Description;
                        trackFailedActivation(message);
                        break;
                }
            }
            catch(System.Net.WebException ex)
            {
                // The WebException handler comes before the general one, so network failures get
                // the remote-unavailable message rather than the generic error.
                LogManager.WriteException(ex);
                trackFailedActivation(ex.Message);

                message = Resources.Licensing_RemoteServerUnavailable;
            }
            catch (System.Exception ex)
            {
                LogManager.WriteException(ex);
                trackFailedActivation(ex.Message);

                message = Resources.Common_UnexpectedError;
            }

            // All failure paths reach this point with IsActivated false.
            return new ActivationResultDTO
                   {
                       IsActivated = false,
                       Message = message
                   };
        }

        public LicenseDeactivationDTO DeactivateProduct()
        {
            string message;
            // The service may return null. The null-conditional check below then makes the result
            // a failure.
            SecurityInfo info = _securityServiceManager.DeactivateLicenseKey(L.No);

            bool deactivationSucess = info?.SecurityStatus == SecurityStatusEnum.Ok;

            // The remote call succeeded, but the deactivation status is Denied. This is reported
            // as a failure, with the service description appended to the message.
            if (info != null && info.SecurityStatus == SecurityStatusEnum.Ok && info.DeactivationStatus == DeactivationStatusEnum.Denied)
            {
                message = "Your license is deactivated, but you will not be able to transfer it to another environment. " + info.Description;

                deactivationSucess = false;
            }
            else
            {
                message = deactivationSucess
                              ? "MivaVex Point was successfully deactivated."
                              : "Your license is deactivated, but you will not be able to transfer it to another environment.";
            }

            // This local cleanup runs for every remote outcome. L.Reset follows only when L.Delete
            // returns true.
            if (L.Delete())
            {
                L.Reset();
            }

            _settingsService.ClearCache();

            return new LicenseDeactivationDTO
            {
                DeactivationSuccess = deactivationSucess,
                Message = message
            };

        }

        public void CheckAndUpdateExistingLicense()
        {
            // With a zero L.No there is nothing to check, so no remote call is made.
            if (L.No == 0)
            {
                return;
            }

            SecurityInfo info = _securityServiceManager.CheckLicenseStatusBySerialNumber(L.No, L.ValidTo);

            if (info.SecurityStatus != SecurityStatusEnum.Ok)
            {
                LogManager.WriteWarning("Couldn't check license status on Authentication service.");
                return;
            }

            // Owner data is updated on every Ok response, even when the license turns out to be
            // unchanged.
            trackLicenseOwnerData(info.BillingContactId, info.DeliveryContactId, info.OrderRefNumber);

            switch (info.LicenseStatus)
            {
                case LicenseStatusEnum.Unchanged:
                    // Unchanged returns early, so neither L.Reset nor the cache clear runs.
                    return;

                case LicenseStatusEnum.Removed:
                    // A removed license is replaced when the service supplies a new license
                    // string. Otherwise it is deleted.
                    if (!string.IsNullOrEmpty(info.License))
                    {
                        LicenseManager.RefreshWithLicenseString(info.License);
                    }
                    else
                    {
                        L.Delete();
                    }

                    break;

                case LicenseStatusEnum.RenewedLicenseAvailable:
                case LicenseStatusEnum.LicenseLifetimeDecreased:
                    // Statuses not listed in this switch skip it but still reach the reset and
                    // cache clear below.
                    LicenseManager.RefreshWithLicenseString(info.License);
                    break;
            }

            L.Reset();
            _settingsService.ClearCache();
        }

        /// <summary>
        /// Forwards the billing contact, delivery contact and order reference to the analytics
        /// monitor.
        /// </summary>
        private static void trackLicenseOwnerData(string billingContactId, string deliveryContactId, string orderRefNumber)
        {
            FeatureUsage.AnalyticsMonitor.Monitor.SetLicenseOwnerData(billingContactId, deliveryContactId, orderRefNumber);
        }

        private static void trackFailedActivation(string reason)
        {
        }
    }
}
