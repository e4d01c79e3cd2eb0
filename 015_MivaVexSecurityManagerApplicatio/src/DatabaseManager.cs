/*
 * Prepares the application database at startup and reports the outcome through a shared
 * initialization state object. The connection string is read from the key vault, and an
 * initializer built from it is asked to ensure the database, reporting progress into the state's
 * database-state setter. A missing database is installed and then checked again. Only a passing
 * check lets the application open database connections; a failed check or an exception marks the
 * state faulted instead. The second entry point hands the same work to a distributed mutex job
 * runner under a fixed job name.
 */
using System;
using MivaVex.SecurityManager.Business;
using MivaVex.SecurityManager.Business.Database;
using MivaVex.SecurityManager.Business.Enums;
using MivaVex.SecurityManager.Business.Installation;
using MivaVex.SecurityManager.Business.Mutex;
using MivaVex.SecurityManager.Base;
using MivaVex.SecurityManager.Base.SaaSComponents;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Application
{
    public class DatabaseManager
    {
        private readonly DatabaseInitializerFactory _databaseInitializerFactory;
        private readonly IDistributedMutexJobRunner _distributedMutexJobRunner;
        private readonly IAzureKeyVaultManager _keyVaultManager;

        public DatabaseManager(DatabaseInitializerFactory databaseInitializerFactory,
            IDistributedMutexJobRunner distributedMutexJobRunner,
            IAzureKeyVaultManager keyVaultManager)
        {
            _databaseInitializerFactory = databaseInitializerFactory;
            _distributedMutexJobRunner = distributedMutexJobRunner;
            _keyVaultManager = keyVaultManager;
        }

        /// <summary>
        /// Never throws to the caller. Both a failed check and any exception end in a faulted
        /// state, and only success reaches AllowDbConnections.
        /// </summary>
        public void SetupDatabase(SecurityManagerApplication.ApplicationInitializationState applicationInitializationState)
        {
            try
            {
                var connectionString = _keyVaultManager.GetSecretValue(AppConstants.ConnectionStringKeyName);
                var databaseInitializer = _databaseInitializerFactory.FromConnectionString(connectionString);
                // Blocks on the async check. The progress object forwards each reported database
                // state straight into the initialization state, so its DatabaseState follows the
                // check as it runs.
                var result = databaseInitializer.EnsureDatabaseAsync(new SecurityManagerApplication.DbEnsureProgress(applicationInitializationState.SetDbState)).GetAwaiter().GetResult();
                var isConnectionOk = result.isConnectionOK;
                var connectionTestResult = result.testConnectionResult;
                // Installs only when the check failed and the test found no database. A
                // database that exists but has conflicts is never reinstalled here; it falls
                // through to the fault path.
                if (!isConnectionOk && connectionTestResult == Base.Enums.TestConnectionEnum.NoDatabase)
                {
                    databaseInitializer.DbInstallation.InstallDatabase(DatabaseInstallation.DatabaseInstallTypeEnum.New, null);
                    // The second check decides the outcome. If the install left the database
                    // unusable, isConnectionOk stays false and the fault path below runs with the
                    // new status.
                    var databaseExistAndStructureAreOk = databaseInitializer.EnsureDatabaseAsync(new SecurityManagerApplication.DbEnsureProgress(applicationInitializationState.SetDbState)).GetAwaiter().GetResult();
                    isConnectionOk = databaseExistAndStructureAreOk.isConnectionOK;
                    connectionTestResult = databaseExistAndStructureAreOk.testConnectionResult;
                }

                if (!isConnectionOk)
                {
                    //database does not exist OR there are structure conflicts 
                    var msg = $"Ensure database failed. Connection failed with the status:˙ {connectionTestResult}";
                    applicationInitializationState.SetFaulted(msg);
                    LogManager.WriteError(msg);
                    return;
                }

                // Reached only when the connection check passed, either on the first try or after
                // a fresh install.
                AppProperties.AllowDbConnections();
            }
            catch (Exception e)
            {
                // Any exception from the key vault, the initializer or the install ends here, so
                // startup is reported faulted rather than left as Initializing.
                applicationInitializationState.SetFaulted("This is from database manager catch block: " + e.Message);
                LogManager.WriteException(e);
            }
        }

        public void SetupDatabaseOnOneInstance(SecurityManagerApplication.ApplicationInitializationState applicationInitializationState)
        {
            // The task is created but not started here. Starting it is left to the mutex runner,
            // which receives it under the key "initialize-database".
            var job = new System.Threading.Tasks.Task(()=> SetupDatabase(applicationInitializationState));

            try
            {
                // Blocks until the runner's task completes. Because SetupDatabase records its own
                // errors in the state, this catch mainly covers failures raised by the runner.
                _distributedMutexJobRunner.RunMutexJob("initialize-database", job).GetAwaiter().GetResult();
            }
            catch (Exception e)
            {
                LogManager.WriteException(e,"An exception occurred in Background service while trying to determine which service will upgrade the database");
                applicationInitializationState.SetFaulted("An exception occurred in Background service while trying to determine which service will upgrade the database");
            }
        }
    }
}
