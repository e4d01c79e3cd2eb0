using System;

namespace MivaVex.SecurityManager.Business.Installation
{
    /// <summary>
    /// Turns the database's DDL trigger off while the upgrade scripts run and back on when the
    /// upgrade ends, whether it succeeded or failed, as role creation does.
    /// </summary>
    internal class DatabaseUpgradeLifecycleManager : DatabaseUpgradeLifecycleManagerBase
    {
        public DatabaseUpgradeLifecycleManager(Version targetVersion, Version initialVersion, string connectionString, IDbDdlModificationEnabler ddlModificationEnabler)
            : base(targetVersion, initialVersion, connectionString, ddlModificationEnabler)
        {
        }

        public override void OnBeforeDatabaseUpgrade()
        {
            DdlModificationEnabler.DisableDdlModificationAsync().Wait();
        }

        public override void OnAfterDatabaseUpgrade()
        {
            DdlModificationEnabler.EnableDdlModificationAsync().Wait();
        }

        public override void OnDatabaseUpgradeFailed()
        {
            DdlModificationEnabler.EnableDdlModificationAsync().Wait();
        }
    }
}
