using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The database is not set up, so no request that needs it can be served; the message is the
    /// fault the application's start recorded.
    /// </summary>
    public class DatabaseSetupFaultedException : ApiException
    {
        public DatabaseSetupFaultedException(string exceptionMessage) : base(exceptionMessage) { }
    }
}
