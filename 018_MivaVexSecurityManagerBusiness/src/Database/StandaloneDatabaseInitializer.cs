using System;
using System.Data.SqlClient;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Enums;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Exceptions;
using MivaVex.SecurityManager.Business.Installation;

namespace MivaVex.SecurityManager.Business.Database
{
    public class StandaloneDatabaseInitializer : DatabaseInitializer
    {
        public const int INT_TotalInstanceConnectionAvailableTimeoutSeconds = 200;
        private const int INT_MaxIndividualConnectionAttemptTimeoutSeconds = 60;
        private const int INT_MaxConnectionAttempts = 6;

        public StandaloneDatabaseInitializer(DatabaseInstallation dbInstallation)
            : base(dbInstallation)
        {

        }

        public override async Task<(bool isConnectionOK, TestConnectionEnum testConnectionResult)> EnsureDatabaseAsync(IProgress<DatabaseStateEnum> reportProgress)
        {          
#if !UNITTESTS
            await ensureLocalDbInstance();

            if (!checkConnectionToLocalDbInstance())
            {
                throw new LocalDbInstanceNotAccessibleException();
            }

            try
            {                               
                await setupDatabase(reportProgress);
            }
            catch (Exception ex)
            {
                reportProgress.Report(DatabaseStateEnum.Faulted);
                LogManager.WriteException(ex);                

                return (false, TestConnectionEnum.InvalidInstallation);
            }
#endif
            
            return await base.EnsureDatabaseAsync(reportProgress);
        }

        private async Task ensureLocalDbInstance()
        {

        }

        private async Task setupDatabase(IProgress<DatabaseStateEnum> reportProgress)
        {
            var testConnectionResult = testConnection(DbInstallation);

            if (testConnectionResult == TestConnectionEnum.OK)
                return;

            if (testConnectionResult == TestConnectionEnum.DatabaseNotFoundOrCredentialsAreNotValid &&
                !File.Exists(AppProperties.LocalDbDatabaseFilePath))
            {
                await detachAndDeleteDbFiles();
                testConnectionResult = TestConnectionEnum.DatabaseNotFound;
            }

            if (testConnectionResult == TestConnectionEnum.DatabaseNotFound ||
                !File.Exists(AppProperties.LocalDbDatabaseFilePath))
            {
                reportProgress.Report(DatabaseStateEnum.CreatingDatabase);               
                DbInstallation.ForceOverwrite = true;              
            }
            else if (testConnectionResult == TestConnectionEnum.AppIsNewerThanDb)
            {
                reportProgress.Report(DatabaseStateEnum.UpgradingDatabase);
            }       
        }

        private async Task<bool> detachAndDeleteDbFiles()
        {
            var detachSqlCommand = "EXEC sp_detach_db '" + AppProperties.DatabaseName?.Replace("'", "''") + "', 'true'";
            await DbScriptsExecutor.ExecuteSqlScript(LocalDbConnectionStringBuilder.CreateConnectionStringToLocalDb(AppProperties.LocalDbInstanceName), detachSqlCommand, 1000);

            if (File.Exists(AppProperties.LocalDbDatabaseFilePath))
            {
                var directory = Path.GetDirectoryName(AppProperties.LocalDbDatabaseFilePath);
                var filename = Path.GetFileNameWithoutExtension(AppProperties.LocalDbDatabaseFilePath);

                var files = Directory.GetFileSystemEntries(directory, filename + "*");
                foreach (var file in files)
                {
                    File.Delete(file);
                }
            }

            return true;
        }        

        private bool checkConnectionToLocalDbInstance(int connectionAttempts = INT_MaxConnectionAttempts)
        {
            var remainingTimeout = INT_TotalInstanceConnectionAvailableTimeoutSeconds;
            var connectionAttemptTimeout = 15; // seconds
            var totalConnectionAttemptsLeft = connectionAttempts;

            var stopWatch = Stopwatch.StartNew();

            try
            {
                while (stopWatch.Elapsed.TotalSeconds < INT_TotalInstanceConnectionAvailableTimeoutSeconds && totalConnectionAttemptsLeft > 0 && remainingTimeout != 0)
                {
                    if (connectionAttemptTimeout > remainingTimeout)
                        connectionAttemptTimeout = remainingTimeout;

                    if (connectionAttemptTimeout > INT_MaxIndividualConnectionAttemptTimeoutSeconds)
                        connectionAttemptTimeout = INT_MaxIndividualConnectionAttemptTimeoutSeconds;

                    remainingTimeout -= connectionAttemptTimeout;
                    totalConnectionAttemptsLeft--;

                    try
                    {
                        using (var sqlConnection = new SqlConnection(LocalDbConnectionStringBuilder.CreateConnectionStringToLocalDb(AppProperties.LocalDbInstanceName) + string.Format("Connection Timeout={0}", connectionAttemptTimeout)))
                        {
                            sqlConnection.Open();
                            sqlConnection.Close();
                        }
                    }
                    catch (SqlException ex)
                    {
                        connectionAttemptTimeout *= 2;

                        var totalConnectionTimeout = stopWatch.Elapsed.TotalSeconds > INT_TotalInstanceConnectionAvailableTimeoutSeconds || remainingTimeout <= 0;

                        if (ex.Number != 2 &&
                            ex.Number != 233 ||
                            totalConnectionTimeout ||
                            totalConnectionAttemptsLeft <= 0)
                        {
                            var errorMessage = "Could not connect to the " + AppProperties.LocalDbInstanceName + " sql instance.";
                            if (totalConnectionTimeout)
                            {
                                errorMessage += "Total connection timeout exceeded.";
                            }
                            if (totalConnectionAttemptsLeft <= 0)
                            {
                                errorMessage += "Total connection attempts exceeded.";
                            }

                            LogManager.WriteException(ex, errorMessage);
                            return false;
                        }

                        Thread.Sleep(500);
                    }
                    catch (Exception ex)
                    {
                        LogManager.WriteException(ex, "Could not connect to the " + AppProperties.LocalDbInstanceName + " sql instance");
                        return false;
                    }
                }
            }
            finally
            {
                stopWatch.Stop();
            }

            return true;
        }
    }
}
