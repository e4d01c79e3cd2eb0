/*
 * Messaging settings exposed to callers. The members match TeamsMessagingPolicy's without
 * Identity, Description and Key. AllowOwnerEditMessage stays dynamic, as it is there, so it can
 * hold any value type the policy carries.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings
{
    public class TeamTenantMessagingSettings
    {
        public dynamic AllowOwnerEditMessage { get;  set; }
        public bool AllowOwnerDeleteMessage { get;  set; }
        public bool AllowUserEditMessage { get;  set; }
        public string ReadReceiptsEnabledType { get; set; }
        public bool AllowUserDeleteMessage { get;  set; }
        public bool AllowUserChat { get; set; }
        public bool AllowGiphy { get;  set; }
        public string GiphyRatingType { get;  set; }
        public bool AllowMemes { get;  set; }
        public bool AllowStickers { get;  set; }
        public bool AllowUrlPreviews { get;  set; }
        public bool AllowUserTranslation { get; set; }
    }
}
