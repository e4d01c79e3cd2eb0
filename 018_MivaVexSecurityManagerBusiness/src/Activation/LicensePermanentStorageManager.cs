/*
 * Keeps the license string as one secret named by AppConstants.PointLicenseKeyName through
 * AzureKeyVaultManager. Deleting writes an empty value, and reading turns an empty value into
 * null, which L treats as having no license. Only DeleteFromStorage catches exceptions; failures
 * to read or save reach the caller.
 */
using System;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.SaaSComponents;

namespace MivaVex.SecurityManager.Business.Activation
{
    public class LicensePermanentStorageManager
    {
        public static bool DeleteFromStorage()
        {
            try
            {
                var kvm = new AzureKeyVaultManager();
                kvm.SetSecretValue(AppConstants.PointLicenseKeyName, "");
                return true;
            }
            catch (Exception ex)
            {
                LogManager.WriteException(ex, "", false);
                return false;
            }
        }

        public static string GetLicenseStringFromStorage()
        {
            var kvm = new AzureKeyVaultManager();
            var val = kvm.GetSecretValue(AppConstants.PointLicenseKeyName);
            if (val != "") return val; else return null;
        }

        public static void SaveLicenseStringToStorage(string licenseString)
        {
            var kvm = new AzureKeyVaultManager();
            kvm.SetSecretValue(AppConstants.PointLicenseKeyName, licenseString);
        }

    }
}
