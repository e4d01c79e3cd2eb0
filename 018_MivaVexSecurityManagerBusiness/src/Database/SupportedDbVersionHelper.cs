using System;

namespace MivaVex.SecurityManager.Business.Database
{
    /// <summary>
    /// The database version this build of the application works with: the application's own
    /// major, minor and build numbers, up to which the upgrade scripts are run.
    /// </summary>
    public static class SupportedDbVersionHelper
    {
        public static Version RequiredDatabaseVersion
        {
            get
            {
                Version applicationVersion = AppProperties.ApplicationVersion;
                return new Version(applicationVersion.Major, applicationVersion.Minor, Math.Max(applicationVersion.Build, 0));
            }
        }
    }
}
