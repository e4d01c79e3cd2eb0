/*
 * Guest messaging settings returned by TeamsTenantAdminClient: the configuration identity plus
 * flags for editing, deleting, chat, Giphy with its rating type, memes and stickers.
 */
namespace MivaVex.SecurityManager.SPO.TeamTenantSettings.Internal
{
    public class TeamsGuestMessagingConfiguration
    {
        public string Identity { get; set; }

        public bool AllowUserEditMessage{ get; set; }

        public bool AllowUserDeleteMessage { get; set; }

        public bool AllowUserChat { get; set; }

        public bool AllowGiphy {get; set;}

        public string GiphyRatingType { get; set; }

        public bool AllowMemes { get; set; }

        public bool AllowStickers { get; set; }
    }
}
