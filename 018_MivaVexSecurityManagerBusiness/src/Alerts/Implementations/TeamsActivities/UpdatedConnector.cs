/*
 * Declares an AddOnAuditData alert whose behaviour is inherited in full from
 * TeamsActivitiesAlertBase, including pass-through counting.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class UpdatedConnector : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public UpdatedConnector(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
