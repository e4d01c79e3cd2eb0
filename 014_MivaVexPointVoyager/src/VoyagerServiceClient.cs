/*
 * Fetches reports from a remote reporting service. Each report method names a report and hands its
 * parameters to getReportCommon, which posts them as camel-case JSON to api/reports/{reportId}
 * with the caller's UserContext added under userContext and a bearer token for the configured
 * resource. A successful response is read into VoyagerReport<T>; a 401 or 403 becomes
 * VoyagerConnectionUnauthorizedException, other error statuses become VoyagerServiceException, and
 * an HttpRequestException becomes VoyagerConnectionFailureException. The base address, resource
 * id, user context and cancellation token are fixed at construction and shared by all calls.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using MivaVex.Point.Voyager.Dtos;
using MivaVex.Point.Voyager.Enums;
using MivaVex.Point.Voyager.Exceptions;
using MivaVex.SecurityManager;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

namespace MivaVex.Point.Voyager
{
    public class VoyagerServiceClient : IVoyagerServiceClient
    {
        private readonly IHttpClientFactory _httpClientFactory;
        private readonly IPointAuthenticationContext _authenticationContext;
        /// <summary>
        /// Captured once and passed to every request this instance sends, so a single token governs
        /// all of its calls.
        /// </summary>
        private readonly CancellationToken _cancellationToken;
        /// <summary>
        /// Resource for which a bearer access token is requested on each report call.
        /// </summary>
        private readonly string _resourceId;
        /// <summary>
        /// An empty or null value makes IsConfigured false.
        /// </summary>
        private readonly string _voyagerBaseAddress;
        /// <summary>
        /// Serialized into every request body under userContext, replacing any field of that name
        /// that the parameters produce.
        /// </summary>
        public UserContext UserContext { get; }

        /// <summary>
        /// Camel-case names turn a property such as SitesId into sitesId; UserContext is serialized
        /// with the same settings.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSerializerSettings = new JsonSerializerSettings
        {
            ContractResolver = new CamelCasePropertyNamesContractResolver()
        };

        /// <summary>
        /// Stores its arguments without checking them; a null or empty baseAddress is accepted here
        /// and shows up only through IsConfigured.
        /// </summary>
        public VoyagerServiceClient(string resourceId,
            string baseAddress,
            IHttpClientFactory httpClientFactory,
            IPointAuthenticationContext authenticationContext,
            UserContext userContext,
            CancellationToken cancellationToken = default)
        {
            _resourceId = resourceId;
            _voyagerBaseAddress = baseAddress;

            _httpClientFactory = httpClientFactory;
            _authenticationContext = authenticationContext;
            _cancellationToken = cancellationToken;

            UserContext = userContext;
        }

        /// <summary>
        /// True only when a base address was supplied; the report methods do not check it, so
        /// callers should check it before requesting reports.
        /// </summary>
        public bool IsConfigured => !string.IsNullOrEmpty(_voyagerBaseAddress);

        public async Task<VoyagerReport<IEnumerable<UserActivityOverview>>> GetUserActivityReport(
            DateTime startDate,
            DateTime endDate,
            IEnumerable<string> departments = null)
        {
            // The anonymous object becomes the JSON fields startDate, endDate and departments; a
            // null departments is sent as JSON null.
            return await getReportCommon<IEnumerable<UserActivityOverview>>(
                    "UserActivityOverviewReport",
                    new
                    {
                        startDate,
                        endDate,
                        departments
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends the same body as the user activity report but uses another report id and result
        /// type.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<DepartmentActivityReport>>> GetDepartmentActivityReport(
            DateTime startDate,
            DateTime endDate,
            IEnumerable<string> departments = null)
        {
            return await getReportCommon<IEnumerable<DepartmentActivityReport>>(
                    "DepartmentActivityOverviewReport",
                    new
                    {
                        startDate,
                        endDate,
                        departments
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The page, document, user and site dashboard methods all send a startDate, endDate and
        /// siteIds body and differ only in report id and result type.
        /// </summary>
        public async Task<VoyagerReport<PageActivityDashboardReport>> GetPageActivityDashboardReport(DateTime startDate,
            DateTime endDate, IEnumerable<string> siteIds = null)
        {
            return await getReportCommon<PageActivityDashboardReport>(
                    "PageActivityDashboardReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteIds
                    }
                )
                .ConfigureAwait(false);
        }

        public async Task<VoyagerReport<DocumentActivityDashboardReport>> GetDocumentActivityDashboardReport(
            DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null)
        {
            return await getReportCommon<DocumentActivityDashboardReport>(
                    "DocumentActivityDashboardReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteIds
                    })
                .ConfigureAwait(false);
        }

        public async Task<VoyagerReport<UserActivityDashboardResult>> GetUserActivityDashboardReport(
            DateTime startDate, DateTime endDate, IEnumerable<string> siteIds = null)
        {
            return await getReportCommon<UserActivityDashboardResult>(
                    "UserActivityDashboardReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteIds
                    }
                )
                .ConfigureAwait(false);
        }

        public async Task<VoyagerReport<SiteActivityDashboardResult>> GetSiteActivityDashboardReport(DateTime startDate,
            DateTime endDate, IEnumerable<string> siteIds = null)
        {
            return await getReportCommon<SiteActivityDashboardResult>(
                    "SiteActivityDashboardReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteIds
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Posts the parameter object itself, so its public properties, including those inherited
        /// from ReportParametersBase, become the camel-case JSON body; the settings add no enum
        /// converter, so ContentType goes out as its numeric value.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<ContentHitResults>>> GetMostPopularContentReport(
            MostPopularContentReportParams reportParams)
        {
            return await getReportCommon<IEnumerable<ContentHitResults>>(
                    "MostPopularContentReport",
                    reportParams
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Filters by a list of object ids; the overload below sends objectType and objectId to the
        /// same report id instead.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<SharePointSiteContentActivity>>>
            GetSharePointContentActivityReport(
                DateTime startDate,
                DateTime endDate,
                string siteId,
                IEnumerable<string> objectIds = null)
        {
            return await getReportCommon<IEnumerable<SharePointSiteContentActivity>>(
                    "SharePointSiteContentActivityReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteId,
                        objectIds
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// For a single object; objectType is sent as its numeric enum value, because the
        /// serializer settings add no string enum converter.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<SharePointSiteContentActivity>>>
            GetSharePointContentActivityReport(
                DateTime startDate,
                DateTime endDate,
                string siteId,
                ObjectTypeEnum objectType,
                string objectId)
        {
            return await getReportCommon<IEnumerable<SharePointSiteContentActivity>>(
                    "SharePointSiteContentActivityReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteId,
                        objectType,
                        objectId
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Unlike the dashboard methods, siteIds has no default here, but a null is still sent as
        /// JSON null.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<UserHitResults>>> GetActiveUsersReport(DateTime startDate,
            DateTime endDate, IEnumerable<string> siteIds)
        {
            return await getReportCommon<IEnumerable<UserHitResults>>(
                    "ActiveUsersReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteIds
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Sends one site id and one object id rather than lists.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<UserHitResults>>> GetSingleObjectActiveUsersReport(
            DateTime startDate, DateTime endDate, string siteId, string objectId)
        {
            return await getReportCommon<IEnumerable<UserHitResults>>(
                    "SingleObjectActiveUsersReport",
                    new
                    {
                        startDate,
                        endDate,
                        siteId,
                        objectId
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// The body fields are startDate, endDate and usernames; the trailing comma in the
        /// anonymous object adds no field.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<UserMessageCounts>>> GetTeamsMessagesDashboardReport(
            DateTime startDate,
            DateTime endDate,
            IEnumerable<string> usernames)
        {
            return await getReportCommon<IEnumerable<UserMessageCounts>>(
                    "TeamsMessagesDashboardReport",
                    new
                    {
                        startDate,
                        endDate,
                        usernames,
                    }
                )
                .ConfigureAwait(false);
        }

        public async Task<VoyagerReport<TeamsGeneralOverviewRawData>> GetTeamsGeneralOverviewDashboardReport(
            DateTime startDate,
            DateTime endDate, IEnumerable<string> teamIds)
        {
            return await getReportCommon<TeamsGeneralOverviewRawData>(
                    "TeamsDashboardGeneralOverviewReport",
                    new
                    {
                        startDate,
                        endDate,
                        teamIds
                    }
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// userIds defaults to null and is then sent as JSON null.
        /// </summary>
        public async Task<VoyagerReport<IEnumerable<TeamsCallRecord>>> GetTeamsCallsDashboardReport(
            DateTime startDate,
            DateTime endDate,
            IEnumerable<string> userIds = null)
        {
            return await getReportCommon<IEnumerable<TeamsCallRecord>>(
                    "TeamsDashboardCallsReport",
                    new
                    {
                        startDate,
                        endDate,
                        userIds
                    }
                )
                .ConfigureAwait(false);
        }

        public async Task<VoyagerReport<SingleObjectActivityReportResult>> GetSingleObjectActivityReport(
            SingleObjectActivityReportParams reportParams)
        {
            return await getReportCommon<SingleObjectActivityReportResult>(
                    "SingleObjectActivityReport",
                    reportParams
                )
                .ConfigureAwait(false);
        }

        /// <summary>
        /// Returns getReportCommon's task without awaiting it; since getReportCommon is async, its
        /// exceptions still surface only when the caller awaits.
        /// </summary>
        public Task<VoyagerReport<IEnumerable<UserCollaborationStats>>> GetUserCollaborationOverviewReport(
            UserCollaborationReportParams reportParams)
        {
            return getReportCommon<IEnumerable<UserCollaborationStats>>(
                "UserCollaborationOverviewReport",
                reportParams);
        }

        public Task<VoyagerReport<SingleTeamActivityReportResult>> GetSingleTeamActivityReport(
            SingleTeamActivityReportParams reportParams)
        {
            // The report id differs from the method name: the route segment is
            // SingleObjectTeamsActivityReport.
            return getReportCommon<SingleTeamActivityReportResult>(
                "SingleObjectTeamsActivityReport",
                reportParams);
        }

        public Task<VoyagerReport<AdoptionDashboardReportData>> GetAdoptionDashboardReport(
            AdoptionDashboardReportParams reportParams)
        {
            return getReportCommon<AdoptionDashboardReportData>(
                "AdoptionDashboardReport",
                reportParams);
        }

        /// <summary>
        /// The parameters must serialize to a JSON object for JObject.FromObject to accept them;
        /// the anonymous objects and parameter classes passed in become camel-case fields.
        /// </summary>
        private async Task<VoyagerReport<T>> getReportCommon<T>(
            string reportId,
            object @params)
        {
            // Builds the serializer from the shared settings, so the parameters and UserContext
            // get the same camel-case naming.
            JsonSerializer jsonSerializer = JsonSerializer.Create(_jsonSerializerSettings);
            var obj = JObject.FromObject(@params, jsonSerializer);

            // Added after the parameters are serialized, so it overrides any userContext they
            // held; for example, startDate, endDate and siteIds become a body with those three
            // fields plus userContext.
            obj["userContext"] = JObject.FromObject(UserContext, jsonSerializer);

            // Sends the whole JObject as a UTF-8 application/json string body.
            var json = new StringContent(
                obj.ToString(),
                Encoding.UTF8,
                "application/json");

            try
            {
                // Requests the access token for _resourceId on every call, before the send starts,
                // and passes the relative route together with the base address and the shared
                // cancellation token.
                var response = await _httpClientFactory.SendAsync(HttpMethod.Post,
                    $"api/reports/{reportId}",
                    _authenticationContext.GetBearerAccessToken(_resourceId).AccessToken,
                    _voyagerBaseAddress,
                    json,
                    cancellationToken: _cancellationToken
                ).ConfigureAwait(false);

                // Any 2xx status counts as success, and the body is deserialized straight into the
                // VoyagerReport<T> envelope, so the payload is read from its Result property.
                if (response.IsSuccessStatusCode)
                {
                    return await response.Content
                        .ReadAsJsonAsync<VoyagerReport<T>>()
                        .ConfigureAwait(false);
                }
                else if (response.StatusCode == HttpStatusCode.Forbidden || response.StatusCode == HttpStatusCode.Unauthorized)
                {
                    // Both 403 and 401 end here, and this exception always reports Unauthorized as
                    // its StatusCode.
                    throw new VoyagerConnectionUnauthorizedException();
                }
                else
                {
                    // Reads the error body as problem-details JSON when possible; its Title becomes the
                    // exception message, else the reason phrase is used.
                    ProblemDetails problemDetails = null;
                    // Only a JsonException is swallowed, which leaves problemDetails null; any
                    // other failure while reading the body propagates.
                    try
                    {
                        problemDetails = await response.Content.ReadAsJsonAsync<ProblemDetails>().ConfigureAwait(false);
                    }
                    catch (JsonException)
                    {
                    }
                    // For example, a 500 whose body has no title yields the reason phrase, such as
                    // Internal Server Error, as the message with StatusCode 500.
                    throw new VoyagerServiceException(problemDetails?.Title ?? response.ReasonPhrase, response.StatusCode);
                }
            }
            catch (HttpRequestException exc)
            {
                // Wraps an HttpRequestException raised while sending or reading the body as a 503
                // VoyagerConnectionFailureException and keeps the original as the inner exception.
                throw new VoyagerConnectionFailureException(exc);
            }
        }
    }
}
