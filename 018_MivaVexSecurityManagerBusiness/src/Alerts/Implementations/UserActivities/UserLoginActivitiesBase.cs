/*
 * Shared logic for login alerts over Azure Active Directory audit records. createAuditQuery builds
 * a query on the tenant, the effective operations and the standard creation-time window, and adds
 * a UserId filter for user-scoped instances. processAuditData gathers records into a set keyed by
 * user name and IP address. GenerateAlertDetails emits one detail per distinct pair. Subclasses
 * only decide whether pairs are reported as failed or successful logins.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations.UserActivities
{
	#region

	using System;
	using System.Collections.Generic;
	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Base.Enums.Alerts;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
	using MivaVex.SecurityManager.Business.Alerts.Interfaces;
	using MivaVex.SecurityManager.Business.Audit.Query;
	using MivaVex.SecurityManager.Business.Audit.Query.Model;
	using MivaVex.SecurityManager.Business.Alerts.Utils;

	#endregion

	public abstract class UserLoginActivitiesBase : AlertBase<AzureActiveDirectoryAuditData>
	{
		/// <summary>
		/// Never cleared in this class, so repeated processing on the same instance accumulates
		/// pairs instead of replacing them.
		/// </summary>
		protected HashSet<ProcessedUserActivityData> _processedData = new HashSet<ProcessedUserActivityData>();

		protected UserLoginActivitiesBase(AlertInstanceDTO alertInstance)
			: base(alertInstance)
		{
		}

		protected abstract bool _isLoginFailedAction { get; }

		protected override BaseQueryableProperties createAuditQuery(IAlertContext alertContext,
			List<string> effectiveAuditEvents)
		{
			var queryableProperties = new ComplexQuery
			{
				OrganizationId = alertContext.TenantGuid,
				Operation = QueryDataMapper.CreateQueryableCollection(effectiveAuditEvents),
				CreationTime = createQueryableDateRange()
			};

			if (AlertInstance.Scope == AlertScopeEnum.User)
			{
				var alertInstance = AlertInstance as UserAlertInstanceDTO;

				// Throws when a user-scoped instance is not a UserAlertInstanceDTO or has no user
				// name; other scopes skip the user filter.
				if (string.IsNullOrEmpty(alertInstance?.UserName))
					throw new ArgumentNullException(
						"Invalid alert parameters. UserName should be set for user alerts");

				queryableProperties.QueryDefinition = QueryDataMapper
					.CreateMultiFieldQuery(new[]
					{
						alertInstance.UserName
					}, "UserId", false);
			}

			return queryableProperties;
		}

		protected override (List<AzureActiveDirectoryAuditData> queryDataResult, int totalHitCount)
			processAuditData(IAlertContext alertContext, List<AzureActiveDirectoryAuditData> rawAuditData)
		{
			// HashSet.Add does not replace an equal entry, so for repeated user and IP pairs the
			// time of the first record seen is kept.
			foreach (var activity in rawAuditData)
				_processedData.Add(
					new ProcessedUserActivityData(activity.UserId,
						activity.IpAddress,
						activity.CreationTime,
						_isLoginFailedAction));

			// Three records from one user at two IP addresses give a hit count of 2. The raw list
			// is still returned whole.
			return (rawAuditData, _processedData.Count);
		}

		public override IEnumerable<AlertDetailsDataBase> GenerateAlertDetails()
		{
			// Details follow the set's enumeration order, which need not match record time order.
			foreach (var data in _processedData)
				yield return new UserActivityAlertDetailsData
				{
					PerformedBy = data.UserName,
					PerformedOn = data.ActionTime,
					IpAddress = data.IpAddress,
					Details = data.CreateActionText()
				};
		}

		/// <summary>
		/// Equality covers only UserName and IpAddress and ignores ActionTime and
		/// IsLoginFailedAction, which is what makes the set collapse repeated logins.
		/// </summary>
		public class ProcessedUserActivityData : IEquatable<ProcessedUserActivityData>
		{
			public readonly DateTime ActionTime;
			public readonly string IpAddress;
			public readonly bool IsLoginFailedAction;
			public readonly string UserName;

			public ProcessedUserActivityData(string userName, string ipAddress, DateTime actionTime,
				bool isLoginFailedAction)
			{
				UserName = userName;
				IpAddress = ipAddress;
				ActionTime = actionTime;
				IsLoginFailedAction = isLoginFailedAction;
			}

			public string CreateActionText()
			{
				return
					$"{AlertMailUtils.AddCustomMarkupForUsername(UserName)} {(IsLoginFailedAction ? "failed to log in" : "logged in")} from {IpAddress}";
			}

			public bool Equals(ProcessedUserActivityData other)
			{
				if (other == null) return false;
				if (ReferenceEquals(this, other)) return true;
				return UserName == other.UserName && IpAddress == other.IpAddress;
			}

			public override bool Equals(object obj)
			{
				if (obj is null) return false;
				if (ReferenceEquals(this, obj)) return true;
				if (obj.GetType() != GetType()) return false;
				return Equals((ProcessedUserActivityData) obj);
			}

			public override int GetHashCode()
			{
				unchecked
				{
					// The hash uses the same two fields as Equals, so equal pairs always land in
					// the same bucket. Null fields hash as 0.
					return ((UserName != null ? UserName.GetHashCode() : 0) * 397) ^
					       (IpAddress != null ? IpAddress.GetHashCode() : 0);
				}
			}
		}
	}
}
