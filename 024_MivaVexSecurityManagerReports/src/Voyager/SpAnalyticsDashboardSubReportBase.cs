/*
 * Serves as an abstract base for grid sub-reports of the analytics dashboard, filtered by date,
 * tenant and site collection. loadDataInternal limits the caller's site permissions to the chosen
 * site collections and loads those sites. It fills SitesDbIdsBySiteGuid, then passes the date
 * range, site guid strings and sites to the subclass's GetSubReportData. It then pads the returned
 * hit history so each loaded site has an entry, and the report state comes from
 * GeneratedData.IsEmpty.
 */
using AutoMapper;
using MivaVex.SecurityManager.Base.Enums.Reports;
using MivaVex.SecurityManager.Base.Interfaces.Repositories;
using MivaVex.SecurityManager.Base.RepositoryDataTypes.Site;
using MivaVex.SecurityManager.Base.Reports;
using MivaVex.SecurityManager.Business.Models.Voyager;
using MivaVex.SecurityManager.Business.Services.Factories;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using static MivaVex.SecurityManager.Business.Filters.BuiltinFilters;

namespace MivaVex.SecurityManager.Reports.Voyager
{
	public abstract class SpAnalyticsDashboardSubReportBase<TViewModel>
		: VoyagerReportBase<TViewModel, TViewModel> 
		where TViewModel : class, ISpAnalyticsDashboardSubReportViewModel
	{
		#region Variables

		protected ISitesRepository SitesRepository { get; }

		protected IMapper Mapper { get; }

		#endregion

		#region Ctor

		protected SpAnalyticsDashboardSubReportBase(IVoyagerServiceClientFactory voyagerServiceClientFactory, ITenantRepository tenantRepository, ISitesRepository sitesRepository, IMapper mapper) 
			: base(voyagerServiceClientFactory, tenantRepository)
		{
			this.Mapper = mapper;
			this.SitesRepository = sitesRepository;

			this.ReportSettings.ControlType = ReportControlTypeEnum.Grid;

			this.registerFilter(AnalyticsDateFilter);
			this.registerFilter(TenantsFilter);
			this.registerFilter(SiteCollectionsFilter);
		}

		#endregion

		#region Overrides

		protected override async Task<TViewModel> loadDataInternal()
		{
			var dateFilter = this.getAnalyticsDateFilterValue();

			// Only the first selected tenant is used; First throws if the tenant filter holds no
			// value.
			var tenantIdFilterValue = this._currentFilters.GetFilterValue<int>(TenantsFilter).First();
			var siteCollectionIdFilterValue = this._currentFilters.GetFilterValue<int>(SiteCollectionsFilter);


			// Keeps only permitted sites that also belong to the selected site collections.
			var sitePermissions = this._securityContext
				.GetSitePermissions(tenantIdFilterValue)
				.IntersectWith(siteCollectionIdFilterValue);

			var sites = (await this.SitesRepository.GetAllSiteInfosAsync(tenantIdFilterValue, sitePermissions)).ToList();

			// Filled before GetSubReportData runs so subclasses can map Voyager site guids to
			// database ids; ToDictionary throws if two sites share a Guid.
			this.SitesDbIdsBySiteGuid = sites.ToDictionary(x => x.Guid, x => x.DatabaseId);

			var siteGuids = sites.Select(x => x.Guid.ToString()).ToList();

			var result = await this.GetSubReportData(
				dateFilter.From,
				dateFilter.To,
				siteGuids,
				sites);

			// Requires a non-null result whose SitesHitHistory holds an entry with ObjectId
			// "Aggregate", otherwise EnsureMissingDataInSiteHitHistory throws.
			result.SitesHitHistory = this.EnsureMissingDataInSiteHitHistory(sites, siteGuids, result.SitesHitHistory);

			return result;
		}

		protected override ReportStateEnum setReportStateAfterLoad()
		{
			if (this.GeneratedData.IsEmpty)
			{
				return ReportStateEnum.Empty;
			}

			return ReportStateEnum.Ready;
		}

		#endregion

		/// <summary>
		/// Replaced on every load, so it only reflects the sites of the latest loadDataInternal
		/// call.
		/// </summary>
		protected Dictionary<Guid, int> SitesDbIdsBySiteGuid = new Dictionary<Guid, int>();

		protected abstract Task<TViewModel> GetSubReportData(
			DateTime startDate, 
			DateTime endDate, 
			IEnumerable<string> voyagerSiteIds, 
			List<SiteInfo> sites);

		/// <summary>
		/// Merges the hit histories with the site list: known sites get their display name, and
		/// sites with no history get a zero-filled entry on the "Aggregate" entry's dates. For
		/// example, with three sites and history for one, the result has four entries including
		/// "Aggregate", ordered by DisplayName. Duplicate ObjectIds make ToDictionary throw.
		/// </summary>
		protected IEnumerable<SiteHitHistoryViewModel> EnsureMissingDataInSiteHitHistory(List<SiteInfo> allSites, List<string> siteGuids, IEnumerable<SiteHitHistoryViewModel> siteHitHistories)
		{
			var allSitesDictionary = allSites.ToDictionary(x => x.Guid.ToString(), x => x);

			var siteHitsDictionary = siteHitHistories.ToDictionary(x => x.ObjectId, x => x);

			// Same date keys as the aggregate series, each set to 0, so padded sites chart on the
			// same axis.
			var dateDictionaryWithEmptyValues = siteHitsDictionary["Aggregate"].HitsByDate.ToDictionary(x => x.Key, x => 0);

			foreach (var siteGuid in siteGuids)
			{
				if (!allSitesDictionary.ContainsKey(siteGuid))
				{
					continue;
				}

				if (siteHitsDictionary.ContainsKey(siteGuid))
				{
					siteHitsDictionary[siteGuid].DisplayName = allSitesDictionary[siteGuid].SiteName;
				}
				else
				{
					// Every padded entry receives this same dictionary instance, so changing
					// HitsByDate on one changes all of them.
					siteHitsDictionary[siteGuid] = new SiteHitHistoryViewModel()
					{
						DisplayName = allSitesDictionary[siteGuid].SiteName,
						ObjectId = siteGuid,
						SiteGuid = siteGuid,
						HitsByDate = dateDictionaryWithEmptyValues
					};
				}
			}

			// sort on display name
			return siteHitsDictionary.Values.OrderBy(x => x.DisplayName);
		}
	}
}
