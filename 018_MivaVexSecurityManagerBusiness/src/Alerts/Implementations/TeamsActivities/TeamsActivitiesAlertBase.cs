/*
 * Shared base for Teams activity alerts over any TeamsBaseAuditData type. It builds a Teams audit
 * query for the tenant, the given operations and the alert's date range, narrowed to one team for
 * team-scoped alerts. It passes records through with their count as the total, and yields one team
 * detail per record. Scopes other than ORG and TEAM make query building throw.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.TeamsAuditData;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.TeamsActivities
{
	public class TeamsActivitiesAlertBase<TTeamsAuditData> : AlertBase<TTeamsAuditData>
		where TTeamsAuditData : TeamsBaseAuditData, new()
	{
		public TeamsActivitiesAlertBase(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}

		public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
		{
			// Details are built lazily as the sequence is enumerated, one per record with no
			// grouping, so repeated records give repeated details. The text comes from each
			// record's CreateActionText.
			foreach (var auditData in AuditData)
			{
				yield return new TeamAlertDetailsData
				{
					TeamName = auditData.TeamName,
					AuditTeamGuid = auditData.TeamGuid,
					SiteDatabaseId = getSiteDatabaseId(),
					SiteUrl = getSiteUrl(),
					PerformedBy = auditData.ActorUser,
					PerformedOn = auditData.CreationTime,
					IpAddress = auditData.IpAddress,
					Details = auditData.CreateActionText()
				};
			}
		}

		protected override
			(List<TTeamsAuditData>, int) processAuditData(IAlertContext alertContext,
				List<TTeamsAuditData> rawAuditData)
		{
			// No filtering happens here, so the total equals the record count.
			// ChangedTeamSettingsAlert filters first and then calls this.
			return (filteredData: rawAuditData, totalCount: rawAuditData.Count);
		}

		protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext,
			List<string> effectiveAuditEvents)
		{
			var res = new TeamsQueryableProperties
			{
				OrganizationId = alertContext.TenantGuid,
				Operation = QueryDataMapper.CreateQueryableCollection(effectiveAuditEvents),
				CreationTime = createQueryableDateRange()
			};

			if (AlertInstance.Scope == AlertScopeEnum.ORG)
			{
				return res;
			}
			else if (AlertInstance.Scope == AlertScopeEnum.TEAM)
			{
				var siteAlertInstance = AlertInstance as SiteAlertInstanceDTO;
				// A team-scoped instance that is not a SiteAlertInstanceDTO, or whose TeamGuid is
				// null or empty, throws here.
				if (string.IsNullOrEmpty(siteAlertInstance?.TeamGuid))
				{
					throw new ArgumentNullException("Invalid alert parameters. TeamGuid should be set for Team alerts");
				}

				res.TeamGuid = QueryDataMapper.CreateQueryableCollection(new List<string>
				{
					siteAlertInstance.TeamGuid
				});

				return res;
			}

			// Any other scope, SITE included, throws ArgumentOutOfRangeException naming that
			// scope.
			throw new ArgumentOutOfRangeException($"Alert doesn't support {AlertInstance.Scope}");
		}
	}
}
