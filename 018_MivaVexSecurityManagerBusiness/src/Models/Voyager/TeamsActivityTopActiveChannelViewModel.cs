/*
 * Channel entry for a team's most-active list, with database id, display name, team and channel
 * ids, optional privacy and a message total.
 */
using MivaVex.SecurityManager.Base.Enums.SPO;
using MivaVex.SecurityManager.Base.TypeScriptGenerationAttribute;

namespace MivaVex.SecurityManager.Business.Models.Voyager
{
    [TypeScript]
    public class TeamsActivityTopActiveChannelViewModel
    {
        public int DatabaseId { get; set; } // Channel Database ID
        public string DisplayName { get; set; }
        public string TeamId { get; set; }
        public string ChannelId { get; set; }
        [TypeScriptIsNullable]
        public ChannelPrivacyEnum? ChannelPrivacy { get; set; }
        public int TotalMessages { get; set; }
    }
}
