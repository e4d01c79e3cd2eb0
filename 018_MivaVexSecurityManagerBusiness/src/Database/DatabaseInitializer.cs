/*
 * Checks whether a configured database can be used and turns the outcome into progress reports
 * plus a result pair. EnsureDatabaseAsync reads the connection string from the
 * DatabaseInstallation given at construction, runs that installation's own test through
 * testConnection, and reports one DatabaseStateEnum per outcome. Only on success is the connection
 * string handed to SSMEntities. Subclasses can override EnsureDatabaseAsync and still reuse
 * testConnection and the base flow.
 */
using System;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Database
{
    public abstract class DatabaseInitializer
    {
        protected string ConnectionString => DbInstallation.ConnectionString;

        public DatabaseInstallation DbInstallation { get; }

        protected DatabaseInitializer(DatabaseInstallation dbInstallation)
        {
            DbInstallation = dbInstallation;
        }

        /// <summary>
        /// reportProgress must be non-null. A null or empty connection string reports
        /// DatabaseNotConfigured and returns (false, InvalidInstallation) without running the test.
        /// </summary>
        public virtual async Task<(bool isConnectionOK, TestConnectionEnum testConnectionResult)> EnsureDatabaseAsync(IProgress<DatabaseStateEnum> reportProgress)
        {
            if(string.IsNullOrEmpty(ConnectionString))
            {
                reportProgress.Report(DatabaseStateEnum.DatabaseNotConfigured);
                return (false, TestConnectionEnum.InvalidInstallation);
            }

            try
            {
                var testConnectionResult = testConnection(DbInstallation);

                switch (testConnectionResult)
                {
                    case TestConnectionEnum.OK:
                        reportProgress.Report(DatabaseStateEnum.Online);
                        // Only the OK case passes the connection string on and returns true; every
                        // other case falls through to return false.
                        SSMEntities.SetPointConnectionString(ConnectionString);
                        return (true, testConnectionResult);

                    case TestConnectionEnum.NonProductionDatabase:
                        reportProgress.Report(DatabaseStateEnum.NonProductionDatabase);
                        break;

                    case TestConnectionEnum.AppIsOlderThanDb:
                        reportProgress.Report(DatabaseStateEnum.DatabaseIsNewerThanApp);
                        break;

                    case TestConnectionEnum.AppIsNewerThanDb:
                        reportProgress.Report(DatabaseStateEnum.UpgradeRequired);
                        break;

                    default:
                        LogManager.WriteError($"Test database connection failed with the status:˙ {testConnectionResult}", false);
                        reportProgress.Report(DatabaseStateEnum.Faulted);
                        break;
                }

                // Known non-OK results are returned as they are, so callers can tell
                // AppIsNewerThanDb apart from a fault.
                return (false, testConnectionResult);
            }
            catch (Exception ex)
            {
                // An exception from the test, a report or SSMEntities is logged and collapsed into
                // InvalidInstallation.
                reportProgress.Report(DatabaseStateEnum.Faulted);
                LogManager.WriteException(ex);
            }

            return (false, TestConnectionEnum.InvalidInstallation);
        }

        /// <summary>
        /// Delegates to the installation's own TestConnection; being protected, it lets subclasses
        /// test before calling the base method.
        /// </summary>
        protected TestConnectionEnum testConnection(DatabaseInstallation install)
        {
            return install.TestConnection();
        }
    }
}
