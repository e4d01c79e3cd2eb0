/*
 * Checks that the SqlClient execution strategy from ResilientDbConfiguration is
 * SqlAzureExecutionStrategy until the static SuspendExecutionStrategy flag is set, and
 * DefaultExecutionStrategy while it is set.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.SqlServer;
using MivaVex.SecurityManager.DataLayer;
using Xunit;

namespace Security.Tests.DataLayer
{
    public class ResilientDbConfigurationTests
    {
        [Fact]
        public void SuspendingSwapsTheRetryingStrategyForThePlainOne()
        {
            // A context makes Entity Framework pick up the configuration of its assembly.
            using (new SSMEntities("name=Unused")) { }
            // The resolved factory is called again after the flag changes, which shows that the
            // flag is read at each call rather than when the factory is resolved.
            var factory = DbConfiguration.DependencyResolver.GetService<Func<IDbExecutionStrategy>>(
                new ExecutionStrategyKey("System.Data.SqlClient", "server"));

            Assert.False(ResilientDbConfiguration.SuspendExecutionStrategy);
            Assert.IsType<SqlAzureExecutionStrategy>(factory());

            ResilientDbConfiguration.SuspendExecutionStrategy = true;
            try
            {
                Assert.IsType<DefaultExecutionStrategy>(factory());
            }
            finally
            {
                // The flag is static, so it is reset even on failure to keep other tests on the
                // retrying strategy.
                ResilientDbConfiguration.SuspendExecutionStrategy = false;
            }
        }
    }
}
