using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.SPO.Exceptions
{
    /// <summary>
    /// The cloud service gave no answer, for example no organization came back for the tenant.
    /// </summary>
    public class ServiceIsNotAvailableException : ApiException
    {
        public ServiceIsNotAvailableException(string message) : base(message)
        {
        }
    }
}
