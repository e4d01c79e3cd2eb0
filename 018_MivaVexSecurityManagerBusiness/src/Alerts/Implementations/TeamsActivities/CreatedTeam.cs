/*
 * Declares an alert over plain TeamsBaseAuditData records, with query, count and details all
 * inherited from TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class CreatedTeam : TeamsActivitiesAlertBase<TeamsBaseAuditData>
	{
		public CreatedTeam(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
