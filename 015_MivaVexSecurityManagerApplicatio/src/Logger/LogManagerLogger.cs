/*
 * Passes each unhandled Web API exception to LogManager, with verbose output only when the
 * exception is an ApiException whose IsVerbose flag is set.
 */
using System.Web.Http.ExceptionHandling;
using MivaVex.SecurityManager.Base.Exceptions;
using MivaVex.SecurityManager.Base.Utilities;

namespace MivaVex.SecurityManager.Application.Logger
{
    public class LogManagerLogger: ExceptionLogger
    {
        public override void Log(ExceptionLoggerContext context)
        {
            var verbose = false;
            if (context.Exception is ApiException apiException)
            {
                verbose = apiException.IsVerbose;
            }
            LogManager.WriteException(context.Exception, "", verbose);
        }
    }
}
