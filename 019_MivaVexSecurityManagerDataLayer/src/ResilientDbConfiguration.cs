/*
 * Configures Entity Framework for SQL Server connections and registers a custom command
 * interceptor. Each operation gets either a retrying strategy or a plain one, depending on a flag
 * kept in the logical call context.
 */
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Infrastructure.Interception;
using System.Data.Entity.SqlServer;
using System.Runtime.Remoting.Messaging;
using MivaVex.SecurityManager.DataLayer.EF;

namespace MivaVex.SecurityManager.DataLayer
{
    public class ResilientDbConfiguration : DbConfiguration
    {
        public ResilientDbConfiguration()
        {
            // Entity Framework calls this factory whenever it needs a strategy, so changing the
            // flag affects later operations. SqlAzureExecutionStrategy rejects user-started
            // transactions, and setting the flag to true lets callers run them.
            SetExecutionStrategy(
                "System.Data.SqlClient", () => SuspendExecutionStrategy
                    ? new DefaultExecutionStrategy()
                    : (IDbExecutionStrategy) new SqlAzureExecutionStrategy());

            AddInterceptor(new CustomDbCommandInterceptor());
        }

        public static bool SuspendExecutionStrategy
        {
            // When the flag is unset, the lookup returns null, which reads as false, so retries
            // stay on.
            get { return (bool?) CallContext.LogicalGetData("SuspendExecutionStrategy") ?? false; }
            set { CallContext.LogicalSetData("SuspendExecutionStrategy", value); }
        }
    }
}
