/*
 * Base for database-upgrade participants. It keeps the target and initial versions, the connection
 * string and a DDL modification enabler for subclasses to use. It also offers empty virtual hooks
 * for before, after and failure of the whole upgrade and before and after each step, so a subclass
 * overrides only the hooks it needs.
 */
using System;
using System.Data.SqlClient;
using MivaVex.SecurityManager.DataLayer;

namespace MivaVex.SecurityManager.Business.Installation
{
    internal class DatabaseUpgradeLifecycleManagerBase
    {
        protected IDbDdlModificationEnabler DdlModificationEnabler { get; }

        protected Version TargetVersion { get; }

        protected Version InitialVersion { get; }

        protected string ConnectionString { get; }

        protected string ServerConnectionString { get; }

        /// <summary>
        /// Case-insensitive test for "(localdb)" in the connection string; it is false when the
        /// string is null.
        /// </summary>
        protected bool IsLocalDb => ConnectionString?.Contains("(localdb)", StringComparison.OrdinalIgnoreCase) == true;

        public DatabaseUpgradeLifecycleManagerBase(Version targetVersion, Version initialVersion, string connectionString, IDbDdlModificationEnabler ddlModificationEnabler)
        {
            DdlModificationEnabler = ddlModificationEnabler;

            TargetVersion = targetVersion;
            InitialVersion = initialVersion;
            ConnectionString = connectionString;

            // With a null or empty connection string, ServerConnectionString stays null and
            // SSMEntities is not given a connection string.
            if (!string.IsNullOrEmpty(ConnectionString))
            {
                // Clearing InitialCatalog leaves a connection string for the server alone, with no
                // database selected.
                var builder = new SqlConnectionStringBuilder(ConnectionString) { InitialCatalog = "" };
                ServerConnectionString = builder.ToString();
                SSMEntities.SetPointConnectionString(ConnectionString);
            }
        }

        public virtual void OnBeforeDatabaseUpgrade()
        {
        }

        public virtual void OnAfterDatabaseUpgrade()
        {
        }

        public virtual void OnDatabaseUpgradeFailed()
        {
        }

        public virtual void OnBeforeDatabaseUpgradeStep(Version current)
        {
        }

        public virtual void OnAfterDatabaseUpgradeStep(Version current)
        {
        }
    }
}
