/*
 * Teams channel audit record whose action text covers channel add and delete before delegating to
 * the team-level cases.
 */
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData
{
    public class ChannelAuditData : TeamsBaseAuditData
    {
        public string ChannelName { get; set; }

        public string ChannelGuid { get; set; }

        public string ChannelType { get; set; }

        /// <summary>
        /// Example: ChannelType "Private" with ChannelName "Ops" gives "Added private channel Ops".
        /// A null type leaves two spaces between "Added" and "channel".
        /// </summary>
        public override string CreateActionText()
        {
            if (IsOperation(AlertAuditDefinitions.ChannelAdded))
            {
                // ChannelType may be null.
                return "Added " + ChannelType?.ToLower() + " channel " + ChannelName;
            }
            if (IsOperation(AlertAuditDefinitions.ChannelDeleted))
            {
                return "Deleted channel " + ChannelName;
            }

            return base.CreateActionText();
        }
    }
}
