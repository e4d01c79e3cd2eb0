/*
 * An Entity Framework interceptor that wraps the reader returned by each executed reader command
 * in CustomDbDataReader.
 */
using System.Data.Common;
using System.Data.Entity.Infrastructure.Interception;

namespace MivaVex.SecurityManager.DataLayer.EF
{
    class CustomDbCommandInterceptor : DbCommandInterceptor
    {
        public override void ReaderExecuted(DbCommand command, DbCommandInterceptionContext<DbDataReader> interceptionContext)
        {
            base.ReaderExecuted(command, interceptionContext);

            // Null results are left alone, and a reader that is already wrapped is not wrapped a
            // second time.
            if (interceptionContext?.Result != null && !(interceptionContext.Result is CustomDbDataReader))
            {
                interceptionContext.Result = new CustomDbDataReader(interceptionContext.Result);
            }
        }
    }
}
