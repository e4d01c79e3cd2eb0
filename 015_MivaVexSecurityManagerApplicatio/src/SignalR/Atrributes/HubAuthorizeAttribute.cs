using Microsoft.AspNet.SignalR;

namespace MivaVex.SecurityManager.Application.SignalR.Atrributes
{
    /// <summary>
    /// Lets only an authenticated user connect to and call the hub it marks.
    /// </summary>
    public class HubAuthorizeAttribute : AuthorizeAttribute
    {
    }
}
