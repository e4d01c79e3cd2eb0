/*
 * Declares an AddOnAuditData alert whose query, count and team details all come from
 * TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class RemovedTab : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public RemovedTab(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
