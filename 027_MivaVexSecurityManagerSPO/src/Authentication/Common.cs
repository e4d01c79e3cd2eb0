using System.Configuration;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    /// <summary>
    /// Applications shared by every tenant.
    /// </summary>
    internal static class Common
    {
        /// <summary>
        /// The tenant application the service signs in as on behalf of a user; its id is set in
        /// the configuration under "SPPointTenantApp.ApplicationId".
        /// </summary>
        internal static class SPPointTenantApp
        {
            public static string ApplicationId => ConfigurationManager.AppSettings["SPPointTenantApp.ApplicationId"];
        }
    }
}
