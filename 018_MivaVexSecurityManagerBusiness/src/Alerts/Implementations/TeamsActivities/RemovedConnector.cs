/*
 * Declares an alert over AddOnAuditData records that inherits all query, processing and detail
 * behaviour from TeamsActivitiesAlertBase.
 */
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class RemovedConnector : TeamsActivitiesAlertBase<AddOnAuditData>
	{
		public RemovedConnector(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}
	}
}
