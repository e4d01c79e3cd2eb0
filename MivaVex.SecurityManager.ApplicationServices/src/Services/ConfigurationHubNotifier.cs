namespace MivaVex.SecurityManager.ApplicationServices.Services
{
    /// <summary>
    /// Registered by the web application's container as one instance for the process; nothing
    /// calls a member of it yet.
    /// </summary>
    public class ConfigurationHubNotifier
    {
    }
}
