/*
 * Creates a ClientContext for a URL, either from an authentication context or from an existing
 * context with optional authentication.
 */
using Microsoft.SharePoint.Client;

namespace MivaVex.SecurityManager.SPO.Authentication
{
    public interface ISPOClientContextFactory
    {
        ClientContext Create(string url, IPointAuthenticationContext pointAuthenticationContext);
        ClientContext Create(string url, ClientContext existingClientContext, IPointAuthenticationContext authenticationContext = null);
    }
}
