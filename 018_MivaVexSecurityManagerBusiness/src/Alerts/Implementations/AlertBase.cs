/*
 * Base for alerts that build an audit query and then turn raw audit search results into typed,
 * filtered records plus a follow-up history query. CreateAuditQuery takes the default audit
 * events, removes the configured ignored ones and hands the rest to the subclass's
 * createAuditQuery. ProcessAuditData maps raw entries to TAuditData, applies the configured
 * filters, and lets the subclass reduce the records and compute a hit count. It then stores the
 * result in AuditData and builds a history query on the kept record ids. The subclasses shown
 * build their details from state set during ProcessAuditData, so GenerateAlertDetails belongs
 * after it.
 */
namespace MivaVex.SecurityManager.Business.Alerts.Implementations
{
	#region

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using MivaVex.SecurityManager.Base.Alerts;
	using MivaVex.SecurityManager.Base.DTO.Alerts;
	using MivaVex.SecurityManager.Base.Enums.Alerts;
	using MivaVex.SecurityManager.Base.Enums.Filters.FilterOptions;
	using MivaVex.SecurityManager.Base.Interfaces.Audit;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit;
	using MivaVex.SecurityManager.Base.RepositoryDataTypes.Audit.Cosmos;
	using MivaVex.SecurityManager.Business.Alerts.AlertDetails;
	using MivaVex.SecurityManager.Business.Alerts.Attributes;
	using MivaVex.SecurityManager.Business.Alerts.Filters;
	using MivaVex.SecurityManager.Business.Alerts.Interfaces;
	using MivaVex.SecurityManager.Business.Alerts.Utils;
	using MivaVex.SecurityManager.Business.Audit.Query;
	using MivaVex.SecurityManager.Business.Audit.Query.Model;

	#endregion

	public abstract class AlertBase<TAuditData> : IAlert
		where TAuditData : AuditData, new()
	{
		private readonly AlertFilterService _alertFilterService;

		protected AlertBase(AlertInstanceDTO alertInstance)
		{
			AlertInstance = alertInstance;
			_alertFilterService = new AlertFilterService();
		}

		/// <summary>
		/// Default audit events for the alert type.
		/// </summary>
		public virtual List<string> AuditEvents => AlertAuditDefinitions.GetAuditEvents(AlertInstance.Type);

		protected List<TAuditData> AuditData { get; private set; }

		public AlertInstanceDTO AlertInstance { get; }

		public BaseQueryableProperties CreateAuditQuery(IAlertContext alertContext)
		{
			var alertConfiguration = AlertInstance.AdditionalConfiguration;

			// For example, defaults [A, B, C] with IgnoredEvents [B] give [A, C]. A null
			// configuration or an empty ignore list keeps the defaults unchanged.
			var effectiveAuditEvents = AuditEvents;
			var shouldIgnoreEvents = alertConfiguration?.IgnoredEvents?.Any() == true;
			if (shouldIgnoreEvents)
				effectiveAuditEvents = effectiveAuditEvents
					.Where(es => !alertConfiguration.IgnoredEvents.Contains(es)).ToList();

			// Throws when no events are left, for example when every default event is ignored or
			// the type defines none.
			if (!effectiveAuditEvents?.Any() ?? true)
				throw new ArgumentException(
					string.Format("Alert {0} has to have at least one audit event defined", AlertInstance.Id));

			return createAuditQuery(alertContext, effectiveAuditEvents);
		}

		public abstract IEnumerable<AlertDetailsDataBase> GenerateAlertDetails();

		public ProcessedAuditDataResult ProcessAuditData(List<CosmosAuditLogQueryResultEntry> searchResults,
			IAuditDataMapper auditDataMapper, IAlertContext alertContext)
		{
			// Returns early without assigning AuditData, so it keeps whatever value it had before
			// this call.
			if (searchResults.Count == 0) return ProcessedAuditDataResult.EmptyResult;

			var auditData = auditDataMapper.ConvertRawAuditResultsToAuditData<TAuditData>(searchResults, true);

			// The filter service works on the base audit type, so the results are cast back to
			// TAuditData.
			var filteredAuditData =
				_alertFilterService.Filter(alertContext, auditData,
					AlertInstance.AdditionalConfiguration).Cast<TAuditData>().ToList();

			var (processedAuditData, totalHitCount) =
				processAuditData(
					alertContext,
					filteredAuditData);

			// Stored for GenerateAlertDetails in subclasses.
			AuditData = processedAuditData;

			var auditIds = new List<string>();

			foreach (var data in AuditData)
				auditIds.Add(data.Id);

			// The hit count comes from the subclass and need not equal the record count. The login
			// alerts, for instance, count distinct user and IP pairs.
			var effectiveHitCount = totalHitCount;

			var query = new AlertHistoryQueryable
			{
				OrganizationId = alertContext.TenantGuid,
				EventIds = QueryDataMapper.CreateQueryableCollection(auditIds, false),
				CreationTime = createQueryableDateRange()
			};

			return new ProcessedAuditDataResult(effectiveHitCount, query, AuditData?.Cast<AuditData>().ToList());
		}

		protected abstract (List<TAuditData> queryDataResult, int totalHitCount) processAuditData(
			IAlertContext alertContext, List<TAuditData> rawAuditData);

		protected abstract BaseQueryableProperties createAuditQuery(IAlertContext alertContext,
			List<string> effectiveAuditEvents);

		public AlertInfoAttribute GetAlertInfo()
		{
			// Inherited attributes are included, and the result is null when the type has none.
			return GetType().GetCustomAttributes(typeof(AlertInfoAttribute), true).FirstOrDefault() as
				AlertInfoAttribute;
		}

		protected QueryableRange<DateTime> createQueryableDateRange()
		{
			// At 10:00 UTC on day D, the range runs from midnight on D-3 to midnight on D+1.
			var startingFrom = DateTime.UtcNow.AddDays(-3).Date;
			var endingOn = DateTime.UtcNow.AddDays(1).Date;
			return QueryDataMapper.CreateQueryableRange(startingFrom, endingOn);
		}

		protected int? getSiteDatabaseId()
		{
			// Null for any instance that is not a SiteAlertInstanceDTO.
			return (AlertInstance as SiteAlertInstanceDTO)?.SiteId;
		}

		protected string getSiteUrl()
		{
			return (AlertInstance as SiteAlertInstanceDTO)?.SiteUrl;
		}
	}
}
