/*
 * Guest calling setting returned by TeamsTenantAdminClient; it holds one private-calling flag.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    public class TeamsGuestCallingConfiguration
    {
        public bool AllowPrivateCalling { get; set; }
    }
}
