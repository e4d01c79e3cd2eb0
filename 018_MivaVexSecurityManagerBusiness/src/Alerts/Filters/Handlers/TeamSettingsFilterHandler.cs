/*
 * Keeps team-settings audit records whose setting name matches the description of any flag
 * selected in the filter.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Filters.Handlers
{
    public class TeamSettingsFilterHandler : AlertFilterHandlerBase<TeamSettingsAuditData, AlertTeamSettingsFilterEnum>
    {
        public override IEnumerable<TeamSettingsAuditData> Filter(
            IEnumerable<TeamSettingsAuditData> originalData, AlertTeamSettingsFilterEnum filterSelection)
        {
            // The integer value 8191 short-circuits, and the input is returned unfiltered.
            if ((int)filterSelection == 8191)
            {
                return originalData;
            }

            var selectedFlagDescriptions = filterSelection.GetSelectedFlagDescriptions();

            // Deferred: names are matched when the result is enumerated.
            return originalData.Where(x => selectedFlagDescriptions.Contains(x.Name));
        }
    }
}
