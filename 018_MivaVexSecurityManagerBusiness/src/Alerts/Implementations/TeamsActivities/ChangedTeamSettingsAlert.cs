/*
 * Narrows team-settings audit records with a configured team-settings filter before the shared
 * Teams handling counts them. The filter value is read from the alert's additional configuration.
 * The filtered list then goes to the base processAuditData, so the total counts only the records
 * the filter kept.
 */
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;
using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Filters;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class ChangedTeamSettingsAlert : TeamsActivitiesAlertBase<TeamSettingsAuditData>
	{
		public ChangedTeamSettingsAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}

		protected override (List<TeamSettingsAuditData>, int)
			processAuditData(IAlertContext alertContext, List<TeamSettingsAuditData> rawAuditData)
		{
			var filter = new TeamSettingsFilterHandler();
			// When AdditionalConfiguration is null, the null-conditional yields null and ?? falls
			// back to ALL.
			var filterValue = AlertInstance.AdditionalConfiguration?.GetFirstOrDefaultFilterValue<AlertTeamSettingsFilterEnum>(BuiltinFilters.AlertTeamSettingsFilter) ?? AlertTeamSettingsFilterEnum.ALL;
			var evaluatedData = filter.Filter(rawAuditData, filterValue).ToList();
			return base.processAuditData(alertContext, evaluatedData);
		}
	}
}
