/*
 * Messaging policy fetched by name through TeamsTenantAdminClient.GeTeamsMessagingPolicyAsync.
 * Description and AllowOwnerEditMessage are dynamic, so they take whatever value the service
 * returns, unlike the typed flags beside them. The remaining members are plain flags and strings,
 * identified by Identity and Key.
 */
using Newtonsoft.Json;

namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    public class TeamsMessagingPolicy
    {
        public string Identity { get; set; }

        public dynamic Description { get; set; }

        public dynamic AllowOwnerEditMessage { get; set; }

        public bool AllowOwnerDeleteMessage { get; set; }

        public bool AllowUserEditMessage { get; set; }

        public bool AllowUserDeleteMessage { get; set; }

        public string ReadReceiptsEnabledType { get; set; }

        public bool AllowUserChat { get; set; }

        public bool AllowGiphy { get; set; }

        public string GiphyRatingType { get; set; }

        public bool AllowMemes { get; set; }

        public bool AllowStickers { get; set; }

        public bool AllowUrlPreviews { get; set; }

        public bool AllowUserTranslation { get; set; }

        public string Key { get; set; }
    }
}
