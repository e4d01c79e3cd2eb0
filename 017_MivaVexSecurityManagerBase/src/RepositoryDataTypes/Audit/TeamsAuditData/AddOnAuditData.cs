/*
 * Teams add-on audit record that builds action text for tab, bot and connector operations. Tab
 * messages use TabType, bot and connector messages use AddOnName, and all of them name
 * ChannelName. Any other operation passes to ChannelAuditData, then to TeamsBaseAuditData, which
 * throws if nothing matches.
 */
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData
{
    public class AddOnAuditData : ChannelAuditData
    {
        public string TabType { get; set; }
        public string AddOnType { get; set; }
        public string AddOnName { get; set; }
        public string AddOnGuid { get; set; }

        /// <summary>
        /// Checks run in order and the first match wins; AddOnType and AddOnGuid are not used.
        /// Example: TabAdded with TabType "Website" and ChannelName "General" gives "Added tab of
        /// type Website in channel General".
        /// </summary>
        public override string CreateActionText()
        {
            if (IsOperation(AlertAuditDefinitions.TabAdded))
            {
                return $"Added tab of type {TabType} in channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.TabUpdated))
            {
                return $"Updated tab of type {TabType} in channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.TabRemoved))
            {
                return $"Removed tab of type {TabType} from channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.BotAddedToTeam))
            {
                return $"Added bot {AddOnName} to channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.BotRemovedFromTeam))
            {
                return $"Removed bot {AddOnName} from channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.ConnectorAdded))
            {
                return $"Added connector {AddOnName} to channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.ConnectorUpdated))
            {
                return $"Updated connector {AddOnName} in channel {ChannelName}";
            }
            if (IsOperation(AlertAuditDefinitions.ConnectorRemoved))
            {
                return $"Removed connector {AddOnName} from channel {ChannelName}";
            }

            return base.CreateActionText();
        }
    }
}
