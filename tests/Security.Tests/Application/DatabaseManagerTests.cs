using Microsoft.Extensions.Options;
using MivaVex.SecurityManager.Application;
using MivaVex.SecurityManager.Business.Database;
using MivaVex.SecurityManager.Business.Mutex;
using MivaVex.SecurityManager.Business.SaaSComponents;
using Xunit;

namespace Security.Tests.Application
{
    public class DatabaseManagerTests
    {
        // No Key Vault is configured here, so the connection string cannot be read: the setup
        // catches that and faults the start instead of throwing to the host.
        [Fact]
        public void SetupWithoutKeyVaultFaultsTheStart()
        {
            var state = new SecurityManagerApplication.ApplicationInitializationState();
            var manager = new DatabaseManager(new DatabaseInitializerFactory(),
                new DistributedMutexJobRunner(Options.Create<DistributedMutexOptions>(null)),
                new AzureKeyVaultManager());

            manager.SetupDatabaseOnOneInstance(state);

            Assert.True(state.FaultedOnStart);
            Assert.False(state.Initialized);
            Assert.StartsWith("This is from database manager catch block", state.FaultMessage);
        }
    }
}
