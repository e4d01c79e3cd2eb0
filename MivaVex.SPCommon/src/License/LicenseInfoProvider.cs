/*
 * Holds the registered licence source; registering one also resets L, so L's next status check
 * reads the new licence.
 */
namespace MivaVex.SPCommon.License
{
    public static class LicenseInfoProvider
    {
        public static ILicenseInfoProvider Current { get; private set; }

        public static void RegisterLicenseInfoProvider(ILicenseInfoProvider provider)
        {
            Current = provider;
            L.Reset();
        }
    }
}
