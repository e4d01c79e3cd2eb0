/*
 * Teams client settings returned by TeamsTenantAdminClient.GetTeamsClientConfiguration and carried
 * in TeamTenantSettings. They cover email into channels with its restricted sender list,
 * third-party storage providers, the organization tab, interop, bot and resource-account
 * messaging, content pinning and guest users.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings
{
    public class TeamsClientConfiguration
    {
        public string Identity { get; set; }
        public bool AllowEmailIntoChannel { get; set; }
        public string RestrictedSenderList { get; set; }
        public bool AllowDropBox { get; set; }
        public bool AllowBox { get; set; }
        public bool AllowGoogleDrive { get; set; }
        public bool AllowShareFile { get; set; }
        public bool AllowOrganizationTab { get; set; }
        public bool AllowSkypeBusinessInterop { get; set; }
        public bool AllowTBotProactiveMessaging { get; set; }
        public string ContentPin { get; set; }
        public bool AllowResourceAccountSendMessage { get; set; }
        public string ResourceAccountContentAccess { get; set; }
        public bool AllowGuestUser { get; set; }

    }
}
