/*
 * Common alert for user and role administration records, which supports only tenant scope.
 * createAuditQuery builds an AAD query over the tenant, the effective operations and the standard
 * time window. processAuditData keeps every filtered record and counts them all as hits.
 * GenerateAlertDetails then turns each stored record into a detail, using the record's own action
 * text.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserAndRoleAdministrationActivities
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MivaVex.SecurityManager.Base.Alerts.Filters;
	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Base.Enums.Alerts;
	using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
	using MivaVex.SecurityManager.Business.Alerts.Filters.Handlers;
	using MivaVex.SecurityManager.Business.Alerts.Interfaces;
	using MivaVex.SecurityManager.Business.Audit.Query;
	using MivaVex.SecurityManager.Business.Audit.Query.Model;

	#endregion

	public class UserAndRoleAdministrationAlertBase : AlertBase<UserAndRoleAdministrationAuditData>
	{
		public UserAndRoleAdministrationAlertBase(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
		{
			// Reads AuditData as stored by ProcessAuditData, so details reflect only records that
			// passed the configured filters.
			foreach (var data in AuditData)
			{
				var alertActivity = new UserAndRoleAlertDetailsData
				{
					PerformedBy = data.ActorUser,
					PerformedOn = data.CreationTime,
					IpAddress = data.IpAddress,
					Details = data.CreateActionText()
				};

				yield return alertActivity;
			}
		}

		protected override (List<UserAndRoleAdministrationAuditData> queryDataResult, int totalHitCount)
			processAuditData(IAlertContext alertContext, List<UserAndRoleAdministrationAuditData> rawAuditData)
		{
			// No reduction here: five filtered records give a hit count of 5.
			return (rawAuditData, rawAuditData.Count);
		}

		protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext,
			List<string> effectiveAuditEvents)
		{
			// Any scope other than Tenant, such as a user scope, throws before any query is built.
			if (AlertInstance.Scope != AlertScopeEnum.Tenant)
				throw new ArgumentOutOfRangeException($"Alert doesn't support {AlertInstance.Scope}");

			return new AADQueryableProperties
			{
				OrganizationId = alertContext.TenantGuid,
				Operation = QueryDataMapper.CreateQueryableCollection(effectiveAuditEvents),
				CreationTime = createQueryableDateRange()
			};
		}
	}
}
