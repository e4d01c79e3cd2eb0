/*
 * Two plain flags for a tenant's external access settings, with no logic.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings
{
    public class ExternalAccessSettings
    {
        public bool ExternalAccess { get; set; }
        public bool UsersCanCommunicateWithExternalSkypeUsers { get; set; }
    }
}
