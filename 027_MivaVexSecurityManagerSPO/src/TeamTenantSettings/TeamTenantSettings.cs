/*
 * Groups the messaging, guest access, external access and Teams client settings of one tenant;
 * each part stays null until it is assigned.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings
{
    public  class TeamTenantSettings
    {
        public TeamTenantMessagingSettings MessagingSettings { get; set; }
        public GuestAccessSettings GuestAccessSettings { get; set; }
        public ExternalAccessSettings ExternalAccessSettings { get; set; }
        public TeamsClientConfiguration TeamsClientConfiguration { get; set; }
    }
}
