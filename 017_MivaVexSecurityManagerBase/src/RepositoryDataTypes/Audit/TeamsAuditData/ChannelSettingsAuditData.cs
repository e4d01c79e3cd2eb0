/*
 * Channel setting change record whose action text names the setting, its old and new values and
 * the channel; other operations defer to ChannelAuditData.
 */
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData
{
    public class ChannelSettingsAuditData : ChannelAuditData
    {
        public string Name { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }

        /// <summary>
        /// Example: Name "Topic", OldValue "a", NewValue "b" and ChannelName "General" give
        /// "Changed channel setting 'Topic' from a to b in channel General".
        /// </summary>
        public override string CreateActionText()
        {
            if (IsOperation(AlertAuditDefinitions.ChannelSettingChanged))
            {
                return "Changed channel setting '" + Name + "' from " + OldValue + " to " + NewValue + " in channel " + ChannelName;
            }

            return base.CreateActionText();
        }
    }
}
