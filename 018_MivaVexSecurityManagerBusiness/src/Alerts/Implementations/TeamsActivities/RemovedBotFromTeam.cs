/*
 * Declares an AddOnAuditData alert with no overrides, so querying, counting and details follow
 * TeamsActivitiesAlertBase exactly.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class RemovedBotFromTeam : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public RemovedBotFromTeam(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
