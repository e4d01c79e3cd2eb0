/*
 * Picks the database initializer for a connection string. A string that contains "localdb" in any
 * letter case gets a StandaloneDatabaseInitializer. Any other string, null included, gets a
 * DedicatedDatabaseInitializer. The string overload builds the DatabaseInstallation itself, while
 * the other overload uses the one it is given as is.
 */
using MivaVex.SecurityManager.Business.Installation;
using System;
using System.IO;

namespace MivaVex.SecurityManager.Business.Database
{
    public class DatabaseInitializerFactory
    {
        public DatabaseInitializer FromConnectionString(string connectionString)
        {
            if (IsDedicatedDatabaseConnectionString(connectionString))
            {
                // The database file path is ApplicationDataFolder\Db\ followed by
                // AppProperties.DatabaseName and ".mdf".
                return new StandaloneDatabaseInitializer(new DatabaseInstallation(AppProperties.ApplicationDataFolder, connectionString, Path.Combine(AppProperties.ApplicationDataFolder, "Db", AppProperties.DatabaseName + ".mdf")));
            }

            return new DedicatedDatabaseInitializer(new DatabaseInstallation(AppProperties.ApplicationDataFolder, connectionString));
        }

        /// <summary>
        /// Uses the installation's ConnectionString for the test and adds no file path.
        /// </summary>
        public DatabaseInitializer FromConnectionString(DatabaseInstallation databaseInstallation)
        {
            if (IsDedicatedDatabaseConnectionString(databaseInstallation.ConnectionString))
            {
                return new StandaloneDatabaseInitializer(databaseInstallation);
            }

            return new DedicatedDatabaseInitializer(databaseInstallation);
        }

        public static bool IsDedicatedDatabaseConnectionString(string connectionString)
        {
            // The search ignores case, so "(LocalDB)" also matches.
            if (connectionString != null && connectionString.Contains("localdb", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }
    }
}
