/*
 * Narrows login audit records to those whose actor is an external user before the shared login
 * processing runs. processAuditData passes the raw records through ActorUserFilterHandler with an
 * External selection and copies the survivors into a new list. The base then deduplicates that
 * list by user and IP and counts the hits.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using System.Collections.Generic;
	using System.Linq;
	using MivaVex.SecurityManager.Base.Alerts.Filters;
	using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
	using MivaVex.SecurityManager.Business.Alerts.Interfaces;

	#endregion

	public abstract class ExternalUserLoginActivitiesBase : UserLoginActivitiesBase
	{
		protected ExternalUserLoginActivitiesBase(Base.DTO.Alerts.AlertInstanceDTO alertInstance)
			: base(
				alertInstance)
		{
		}

		protected override (List<AzureActiveDirectoryAuditData> queryDataResult, int totalHitCount) processAuditData(
			IAlertContext alertContext, List<AzureActiveDirectoryAuditData> rawAuditData)
		{
			var modifiedAuditData = new List<AzureActiveDirectoryAuditData>(
				new ActorUserFilterHandler(alertContext)
					.Filter(rawAuditData, new AlertUserSelectionDTO
					{
						Selection = AlertUserSelectionFilterEnum.External
					}).Cast<AzureActiveDirectoryAuditData>());

			// The hit count returned is therefore the number of distinct external user and IP
			// pairs, not the number of raw records.
			return base.processAuditData(alertContext, modifiedAuditData);
		}
	}
}
