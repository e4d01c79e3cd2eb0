/*
 * Turns sharing-policy change audit records into alert details, one detail per correlation id. The
 * query asks for the given operations in the tenant over the alert's date range, limited to the
 * OneDrive workload and, for site alerts, to one site. processAuditData reports the number of
 * distinct correlation ids as the total. GenerateAlertDetails groups records by that id and merges
 * their modified properties into an old and a new policy before writing a change description. Only
 * three property names are read, and their values must be Enabled or Disabled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MivaVex.SecurityManager.Base.DTO.Alerts;
using MivaVex.SecurityManager.Base.Enums.Alerts;
using MivaVex.SecurityManager.Base.RepositoryDataTypes;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
using MivaVex.SecurityManager.Business.Alerts.Interfaces;
using MivaVex.SecurityManager.Business.Audit.Enum;
using MivaVex.SecurityManager.Business.Audit.Query;
using MivaVex.SecurityManager.Business.Audit.Query.Model;

namespace MivaVex.SecurityManager.Business.Alerts.Implementations.SiteAdministrationActivities
{
	public class ChangedSharingPolicyAlert : AlertBase<ChangedSharingPolicyAuditData>
	{
		private const string ANONYMOUS_LINKS = "ShareUsingAnonymousLinks";
		private const string SHARE_WITH_GUESTS = "ShareWithGuests";
		private const string SHARE_WITH_EXISTING_GUESTS_ONLY = "ShareWithExistingGuestsOnly";

		/// <summary>
		/// setProperty skips any modified property whose name is not in this list, so other
		/// properties never reach the old or new policy.
		/// </summary>
		private readonly List<string> _trackedProperties = new List<string>
		{
			ANONYMOUS_LINKS,
			SHARE_WITH_GUESTS,
			SHARE_WITH_EXISTING_GUESTS_ONLY,
		};

		public ChangedSharingPolicyAlert(AlertInstanceDTO alertInstance) : base(alertInstance)
		{
		}

		/// <summary>
		/// Records pass through unfiltered, and only the total changes: ids A, A, B give a total of
		/// 2, because a change is counted once per correlation id.
		/// </summary>
		protected override (List<ChangedSharingPolicyAuditData>, int) processAuditData(IAlertContext alertContext, List<ChangedSharingPolicyAuditData> rawAuditData)
		{
			var distinctAuditData = rawAuditData.Select(x => x.CorrelationId)
				.Distinct().Count();

			return (filteredData: rawAuditData, totalCount: distinctAuditData);
		}

		protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext, List<string> effectiveAuditEvents)
		{
			var query = new SharePointQueryableProperties
			{
				OrganizationId = alertContext.TenantGuid,
				Operation = QueryDataMapper.CreateQueryableCollection(effectiveAuditEvents.ToList()),
				CreationTime = createQueryableDateRange(),
			};
			// Adding to Workload.List needs SharePointQueryableProperties to have created Workload
			// and its List already, since the initializer above sets neither.
			query.Workload.List.Add(AuditWorkloadEnum.OneDrive.GetDescription());

			if (AlertInstance.Scope == AlertScopeEnum.SITE)
			{
				var siteAlertInstance = AlertInstance as SiteAlertInstanceDTO;
				// A site-scoped instance that is not a SiteAlertInstanceDTO, or whose SiteGuid is
				// null, throws here before any query is built.
				if (siteAlertInstance?.SiteGuid == null)
				{
					throw new ArgumentNullException(
						"Invalid alert parameters. SiteGuid should be set for site alerts");
				}

				query.Site = siteAlertInstance.SiteGuid;
			}

			return query;
		}

		public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
		{
			var details = new List<ChangedSharingPolicyDetailsData>();

			// Records with a null or empty correlation id are dropped, and each remaining id group
			// becomes exactly one detail.
			AuditData.Where(ad => !String.IsNullOrEmpty(ad.CorrelationId))
				.GroupBy(ad => ad.CorrelationId)
				.ForEach(group =>
				{
					// The record with the most changed properties supplies actor, time, IP and
					// site fields. OrderByDescending is stable, so on a tie the earliest such
					// record in AuditData wins.
					var data = group.OrderByDescending(x => x.ChangedSharingPolicyProperties.Count).First();
					// Properties from every record in the group are merged, so a change split
					// across records still yields one old/new pair. If a name repeats, the later
					// entry overwrites the earlier one in setProperty.
					var allSharingPoliciesChanges = group
						.SelectMany(e => e.ChangedSharingPolicyProperties)
						.ToList();

					var (oldSharingPolicy, newSharingPolicy) = getChangedPolicyDataFromModifiedProperties(allSharingPoliciesChanges);

					// SiteUrl comes from the record's ObjectId. SiteGuid is null when Site does
					// not parse as a Guid.
					details.Add(new ChangedSharingPolicyDetailsData
					{
						PerformedBy = data.UserId,
						PerformedOn = data.CreationTime,
						IpAddress = data.IpAddress,
						Details = getDetails(oldSharingPolicy, newSharingPolicy),
						OldSharingPolicy = oldSharingPolicy,
						NewSharingPolicy = newSharingPolicy,
						SiteUrl = data.ObjectId,
						SiteGuid = Guid.TryParse(data.Site, out Guid guid) ? guid : (Guid?) null,
						SiteDatabaseId = getSiteDatabaseId()
					});
				});

			return details;
		}

		private string getDetails(SharingPolicyChangedEventData oldSharingPolicy, SharingPolicyChangedEventData newSharingPolicy)
		{
			return $"Changed from {oldSharingPolicy.GetPolicyString()} to {newSharingPolicy.GetPolicyString()}";
		}

		/// <summary>
		/// Both policies start at their default values, so a tracked property that is absent from
		/// the group keeps that default in both old and new.
		/// </summary>
		private (SharingPolicyChangedEventData, SharingPolicyChangedEventData) getChangedPolicyDataFromModifiedProperties(List<ModifiedJsonPropertyWithOldValue> modifiedProperties)
		{
			var oldSharingPolicy = new SharingPolicyChangedEventData();
			var newSharingPolicy = new SharingPolicyChangedEventData();

			modifiedProperties.ForEach(x => { setProperty(oldSharingPolicy, newSharingPolicy, x);});
			
			return (oldSharingPolicy, newSharingPolicy);
		}

		private void setProperty(SharingPolicyChangedEventData oldSharingPolicy, SharingPolicyChangedEventData newSharingPolicy, ModifiedJsonPropertyWithOldValue property)
		{
			if (!_trackedProperties.Contains(property.Name))
			{
				return;
			}

			// A value other than Enabled or Disabled throws ArgumentException here, and it
			// propagates out of GenerateAlertDetails.
			var (oldValue, newValue) = getOldAndNewBooleanValues(property);

			switch (property.Name)
			{
				case ANONYMOUS_LINKS:
					oldSharingPolicy.ShareWithAnyone = oldValue;
					newSharingPolicy.ShareWithAnyone = newValue;
					break;
				case SHARE_WITH_GUESTS:
					oldSharingPolicy.ShareWithGuests = oldValue;
					newSharingPolicy.ShareWithGuests = newValue;
					break;
				case SHARE_WITH_EXISTING_GUESTS_ONLY:
					oldSharingPolicy.ShareWithExistingGuestsOnly = oldValue;
					newSharingPolicy.ShareWithExistingGuestsOnly = newValue;
					break;
			}
		}

		/// <summary>
		/// Wraps the bare exception from getBool in an ArgumentException that names the property
		/// and both raw values.
		/// </summary>
		private (bool, bool) getOldAndNewBooleanValues(ModifiedJsonPropertyWithOldValue property)
		{
			try
			{
				return (getBool(property.OldValue), getBool(property.NewValue));
			}
			catch (Exception)
			{
				throw new ArgumentException(
					$"Error while parsing property {property.Name} with values OldValue: {property.OldValue}, NewValue: {property.NewValue}");
			}
		}

		/// <summary>
		/// The match is exact and case-sensitive: "Enabled" gives true and "Disabled" gives false.
		/// Anything else, including null or "enabled", throws.
		/// </summary>
		private bool getBool(string value)
		{
			if (value == "Enabled")
			{
				return true;
			}
			else if (value == "Disabled")
			{
				return false;
			}

			throw new Exception();
		}
	}
}
