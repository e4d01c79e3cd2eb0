/*
 * Declares the asynchronous calls a client offers for fetching usage reports. Each returns a task
 * of VoyagerReport wrapping a report-specific result, such as a collection of hit counts or a
 * dashboard object. Most calls take a start and end date plus an optional filter list
 * (departments, sites, users or teams) that defaults to null. The rest bundle their inputs into a
 * dedicated parameter object. The user context and the configured flag are exposed read-only
 * alongside the report calls.
 */
using Newtonsoft.Json;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.Point.Voyager.Enums;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MivaVex.Point.Voyager
{
    public interface IVoyagerServiceClient
    {
        UserContext UserContext { get; }
        bool IsConfigured { get; }
        Task<VoyagerReport<IEnumerable<UserActivityOverview>>> GetUserActivityReport(DateTime startDate, DateTime endDate, IEnumerable<string> departments = null);
        Task<VoyagerReport<IEnumerable<DepartmentActivityReport>>> GetDepartmentActivityReport(DateTime startDate, DateTime endDate, IEnumerable<string> departments = null);
        Task<VoyagerReport<PageActivityDashboardReport>> GetPageActivityDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null);
        Task<VoyagerReport<DocumentActivityDashboardReport>> GetDocumentActivityDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null);
        Task<VoyagerReport<UserActivityDashboardResult>> GetUserActivityDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null);
        Task<VoyagerReport<SiteActivityDashboardResult>> GetSiteActivityDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null);
        Task<VoyagerReport<IEnumerable<ContentHitResults>>> GetMostPopularContentReport(MostPopularContentReportParams reportParams);
        /// <summary>
        /// Unlike the neighbouring site-filtered reports, siteIds has no default here, so every
        /// caller must pass it explicitly.
        /// </summary>
        Task<VoyagerReport<IEnumerable<UserHitResults>>> GetActiveUsersReport(DateTime startDate, DateTime endDate, IEnumerable<string> siteIds);
        /// <summary>
        /// Narrows active users to a single object inside one site, identified by both ids.
        /// </summary>
        Task<VoyagerReport<IEnumerable<UserHitResults>>> GetSingleObjectActiveUsersReport(DateTime startDate, DateTime endDate, string siteId, string objectId);
        /// <summary>
        /// The two overloads share a name and a site argument: this one filters by an optional list
        /// of object ids, the next by an object type and one object id.
        /// </summary>
        Task<VoyagerReport<IEnumerable<SharePointSiteContentActivity>>> GetSharePointContentActivityReport(DateTime startDate, DateTime endDate, string siteId, IEnumerable<string> objectIds = null);
        /// <summary>
        /// ObjectTypeEnum is a flags enum, so a combined value such as DocumentLibrary (8 | 4) also
        /// carries the List bit.
        /// </summary>
        Task<VoyagerReport<IEnumerable<SharePointSiteContentActivity>>> GetSharePointContentActivityReport(DateTime startDate, DateTime endDate, string siteId, ObjectTypeEnum objectType, string objectId);
        Task<VoyagerReport<IEnumerable<UserMessageCounts>>> GetTeamsMessagesDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> usernames = null);
        Task<VoyagerReport<TeamsGeneralOverviewRawData>> GetTeamsGeneralOverviewDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> teamIds = null);
        Task<VoyagerReport<IEnumerable<TeamsCallRecord>>> GetTeamsCallsDashboardReport(DateTime startDate, DateTime endDate, IEnumerable<string> userIds = null);
        Task<VoyagerReport<SingleObjectActivityReportResult>> GetSingleObjectActivityReport(SingleObjectActivityReportParams reportParams);
        Task<VoyagerReport<IEnumerable<UserCollaborationStats>>> GetUserCollaborationOverviewReport(UserCollaborationReportParams reportParams);
        Task<VoyagerReport<AdoptionDashboardReportData>> GetAdoptionDashboardReport(AdoptionDashboardReportParams reportParams);
        Task<VoyagerReport<SingleTeamActivityReportResult>> GetSingleTeamActivityReport(SingleTeamActivityReportParams reportParams);
    }
    
}
