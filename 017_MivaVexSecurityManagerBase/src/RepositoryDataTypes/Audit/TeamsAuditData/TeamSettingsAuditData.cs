/*
 * Team setting change record whose action text names the setting with its old and new values;
 * other operations defer to TeamsBaseAuditData.
 */
using MivaVex.SecurityManager.Base.Alerts;

namespace MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData
{
    public class TeamSettingsAuditData : TeamsBaseAuditData
    {
        public string Name { get; set; }
        public string OldValue { get; set; }
        public string NewValue { get; set; }

        public override string CreateActionText()
        {
            // Null values concatenate as empty strings, so a missing OldValue with NewValue "b"
            // gives "from  to b".
            if (IsOperation(AlertAuditDefinitions.TeamSettingChanged))
            {
                return "Changed team setting '" + Name + "' from " + OldValue + " to " + NewValue;
            }

            return base.CreateActionText();
        }
    }
}
