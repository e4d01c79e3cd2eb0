/*
 * Declares an alert over TeamsBaseAuditData records, relying entirely on TeamsActivitiesAlertBase
 * for query, processing and team details.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class DeletedTeam : TeamsActivitiesAlertBase<TeamsBaseAuditData>
	{
		public DeletedTeam(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
