/*
 * Asks a remote version service whether the given application version is current and stores the
 * answer in AppProperties.IsApplicationLatestVersion.
 */
using System;
using System.Diagnostics;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Business.Utilities
{
    public static class ApplicationVersionChecker
    {
        private const int ProductId = 17;

        public static void UpdateAppPropertiesLatestVersion()
        {
            AppProperties.IsApplicationLatestVersion = IsLatestVersion(AppProperties.ApplicationVersion);
        }

        public static bool IsLatestVersion(Version appVersion)
        {
            bool newestVersion;
            try
            {
                using (var versionService = new VersionService.Version())
                {
                    newestVersion = versionService.UpToDate(ProductId, appVersion.ToString(),
                        Activation.L.No,
                        System.Environment.MachineName);
                }
            }
            catch (Exception)
            {
                // Any failure, including a null appVersion or an unreachable service, is logged as
                // a warning and reported as up to date, so an error never flags the application as
                // outdated.
                LogManager.WriteEntry("Couldn't get newest application version.", EventLogEntryType.Warning, true);
                newestVersion = true;
            }

            return newestVersion;
        }

    }
}
