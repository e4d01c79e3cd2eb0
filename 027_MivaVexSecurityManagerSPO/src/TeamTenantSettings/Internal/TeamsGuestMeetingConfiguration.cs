/*
 * Guest meeting settings returned by TeamsTenantAdminClient: IP video, screen sharing mode and
 * Meet Now.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    public class TeamsGuestMeetingConfiguration
    {
        public bool AllowIPVideo { get; set; }

        public string ScreenSharingMode { get; set; }

        public bool AllowMeetNow { get; set; }
    }
}
