using MivaVex.SecurityManager.Base.Exceptions;

namespace MivaVex.SecurityManager.Business.Exceptions
{
    /// <summary>
    /// The user has permissions on no resource of the tenant.
    /// </summary>
    public class UnavailableResourcesException : ApiException
    {
        public UnavailableResourcesException() : base("You have no permissions on any resource of this tenant.")
        {
        }
    }
}
