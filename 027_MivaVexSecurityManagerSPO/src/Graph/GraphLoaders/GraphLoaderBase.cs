/*
 * Base class for loaders that read Microsoft Graph and SharePoint Online data. It takes tokens and
 * the Azure environment from a shared authentication context. It sends raw HTTP through an
 * injected factory, or calls a Graph service client that is built once at construction. Reports
 * and the SharePoint admin site list are read page by page, following next links until none
 * remain. Batch work goes through executePagedBatchRequest, which calls executeBatchRequest once
 * per round of follow-up pages; that method splits requests into batches of 20 and resends
 * throttled parts, and the collected responses go once to a converter such as
 * defaultResponseConverter. Single calls can be wrapped in executeRequestAsync, which retries
 * Graph service throttling.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Dynamic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using Microsoft.Graph;
using Microsoft.SharePoint.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Enums;
using MivaVex.SecurityManager.SPO.Graph.Exceptions;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using MivaVex.SecurityManager.SPO.Model;
using Environment = System.Environment;
using Task = System.Threading.Tasks.Task;
using Directory = System.IO.Directory;
using File = System.IO.File;
using Thread = System.Threading.Thread;
using WebException = System.Net.WebException;
using HttpStatusCode = System.Net.HttpStatusCode;
using Site = Microsoft.Graph.Site;
using User = Microsoft.Graph.User;
using Group = Microsoft.Graph.Group;
using MivaVex.SecurityManager.SPO.Model.Beta.Reports;

// ReSharper disable EmptyGeneralCatchClause
// ReSharper disable SuspiciousTypeConversion.Global

namespace MivaVex.SecurityManager.SPO.Graph.GraphLoaders
{
    public abstract partial class GraphLoaderBase : IGraphLoaderBase
    {
        /// <summary>
        /// Source of Graph access tokens and of the Azure environment that selects the Graph
        /// endpoint; it is asked for a token on every page and every batch.
        /// </summary>
        protected readonly IPointAuthenticationContext PointAuthenticationContext;
        /// <summary>
        /// Sends the raw HTTP calls for reports, the admin list and batches, and computes how long
        /// to wait after throttling.
        /// </summary>
        protected readonly IHttpClientFactory _httpClientFactory;
        /// <summary>
        /// Built once in the constructor; the beta flag given there fixes which Graph version this
        /// client targets for the object's life.
        /// </summary>
        protected GraphServiceClient _graphServiceClient;

        public static int MaxBatchRequests = 20;

        /// <summary>
        /// Static, so one value is shared by every loader; it is attached to the site lookup in
        /// GetSharePointRootUrlAsync.
        /// </summary>
        public static string UserAgent { get; set; }

        /// <summary>
        /// Uses the default HTTP and Graph client factories and the v1.0 endpoint for the service
        /// client.
        /// </summary>
        protected GraphLoaderBase(IPointAuthenticationContext pointAuthenticationContext)
            : this(pointAuthenticationContext, new GraphHttpClientFactory(), new GraphServiceClientFactory())
        {
        }

        protected GraphLoaderBase(IPointAuthenticationContext pointAuthenticationContext, IHttpClientFactory httpClientFactory, IGraphServiceClientFactory graphServiceClientFactory, bool useBetaEndpoint = false)
        {
            PointAuthenticationContext = pointAuthenticationContext;
            _httpClientFactory = httpClientFactory;
            // useBetaEndpoint affects only this client; the batch and report methods choose their
            // endpoint per call.
            _graphServiceClient = graphServiceClientFactory.CreateGraphServiceClient(pointAuthenticationContext, useBetaEndpoint);
        }

        /// <summary>
        /// Looks up a site through the Graph client and returns its WebUrl, which
        /// getSiteDetailsAsync uses to derive the admin URL.
        /// </summary>
        public async Task<string> GetSharePointRootUrlAsync()
        {
            Site site;

            try
            {
                site = await _graphServiceClient.Sites["1"].Request().WithUserAgent(UserAgent)
                    .GetAsync().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                // A ServiceException that carries a Graph error body puts that error's message in
                // the GraphException. Any other failure, or one with no error body, keeps its own
                // message, and the original is kept as the inner exception in both cases.
                if (e is ServiceException serviceException)
                {
                    if (serviceException.Error != null)
                    {
                        throw new GraphException($"Details: {serviceException.Error.Message}", serviceException);
                    }
                }

                throw new GraphException(e.Message, e);
            }

            return site.WebUrl;
        }

        

        /// <summary>
        /// Reads a beta Graph usage report as JSON and returns every row across all pages,
        /// deserialized to T.
        /// </summary>
        public async Task<IEnumerable<T>> GetReportDataAsync<T>(ReportDateRangeEnum range = ReportDateRangeEnum.D7) 
        {
            List<T> retVal = new List<T>();

            // The report function name comes from T's type name, so T must be named after the
            // report, e.g. a type named ReportX with range D7 gives
            // beta/reports/GetReportX(period='D7')?$format=application/json.
            var representationFieldsString = typeof(T).Name;

            string url = $"beta/reports/Get{representationFieldsString}(period='{range}')?$format=application/json";

            do
            {
                // Token and URI are rebuilt for each page. The first url is relative to the Graph
                // endpoint; later pages use the absolute nextLink, which the Uri(Uri, string)
                // constructor keeps as it is.
                var token = PointAuthenticationContext.GetGraphApiAccessToken();
                var uri = new Uri(new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)), url);


                // The lambda captures this page's token, so any retry done by executeRequestAsync
                // reuses it.
                using (
                    HttpResponseMessage response = await executeRequestAsync(() =>
                            _httpClientFactory.SendAsync(HttpMethod.Get, uri, token.AccessToken)))
                {
                    // The body is parsed before the status is checked, so a non-JSON body fails
                    // here whatever the status.
                    var result = JObject.Parse(await response.Content.ReadAsStringAsync());

                    if (response.IsSuccessStatusCode)
                    {
                        // A missing nextLink yields null, which ends the do-while after this
                        // page's rows are added.
                        url = result["@odata.nextLink"]?.Value<string>();
                        retVal.AddRange(result["value"].ToObject<IEnumerable<T>>());
                    }
                    else if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 means the report cannot be served and gets its own exception type;
                        // other failures surface the Graph error message.
                        throw new GraphReportNotAvailableException();
                    }
                    else
                        throw new GraphException(result["error"].ToObject<Error>().Message);
                }

            } while (!string.IsNullOrEmpty(url));

            return retVal;
        }

        /// <summary>
        /// Reads rows from the tenant admin site's aggregated site-collection list through the
        /// SharePoint REST API, following next links, and keeps only rows with both SiteId and
        /// GroupId set. The filter, if given, is appended verbatim after "items?".
        /// </summary>
        protected async Task<IEnumerable<T>> getSiteDetailsAsync<T>(string filter = null, string sharePointRootUrl = null) where T : ISiteDetails
        {
            var returnValue = new List<T>();

            // 1)
            // We need to use the old REST api, because only that one provides a full object (with all metadata for groups)

            // 2)
            // We can't use the GraphServiceClient as it doesn't has an implementation for the admin list

            if (sharePointRootUrl == null)
                sharePointRootUrl = await GetSharePointRootUrlAsync();

            string adminUrl = sharePointRootUrl.Substring(0, sharePointRootUrl.IndexOf(".")) + "-admin" + sharePointRootUrl.Substring(sharePointRootUrl.IndexOf("."));

            var listQueryUrl = "_api/web/lists/GetByTitle('DO_NOT_DELETE_SPLIST_TENANTADMIN_AGGREGATED_SITECOLLECTIONS')/items?";

            if (!string.IsNullOrEmpty(filter))
                listQueryUrl += filter;

            // Appended even without a filter, giving items?&$top=5000, so each page holds up to
            // 5000 rows.
            listQueryUrl += "&$top=5000";

            while (!string.IsNullOrEmpty(listQueryUrl))
            {
                // A new client context, and with it a new SharePoint token, is made for every
                // page.
                using (var context =
                        SPOClientContextFactory.Instance.Create(adminUrl, PointAuthenticationContext))
                {
                    var token = context.GetAccessToken();

                    var uri = new Uri(new Uri(adminUrl), listQueryUrl);

                    // Asks for JSON without metadata; in that form the next link is read below
                    // under the key odata.nextLink.
                    var headers = new List<KeyValuePair<string, string>>()
                    {
                        new KeyValuePair<string, string>("Accept", "application/json; odata=nometadata"),
                    };

                    using (
                        HttpResponseMessage response = await _httpClientFactory
                            .SendAsync(HttpMethod.Get, uri, token, null, headers))
                    {
                        var result = JObject.Parse(await response.Content.ReadAsStringAsync());

                        if (response.IsSuccessStatusCode)
                        {
                            // When the last page has no next link this becomes null and the while
                            // loop stops.
                            listQueryUrl = result["odata.nextLink"]?.Value<string>();

                            foreach (var o in result["value"].ToList())
                            {
                                // Rows with a JSON null SiteId or GroupId are only logged and left
                                // out, so the result can hold fewer rows than the list.
                                if (o["SiteId"].Type != JTokenType.Null && o["GroupId"].Type != JTokenType.Null)
                                {
                                    returnValue.Add(o.ToObject<T>());
                                }
                                else
                                {
                                    LogManager.WriteWarning("Could not read Admin list correctly");

                                    // For now ignore incompatible objects from the document list
                                }
                            }
                        }
                        else
                            throw new Exception(result.ToString());
                    }
                }
            }

            return returnValue;
        }

        /// <summary>
        /// Sends the requests to the Graph $batch endpoint in batches of 20 and returns every
        /// response that was not throttled, batch by batch. Within a batch, sub-responses with
        /// status 429 or 503 are resent until none remain; if the retry budget runs out first, the
        /// call throws. Request Ids must be unique within the call, since a throttled response is
        /// matched to the first request with its Id.
        /// </summary>
        protected async Task<List<GraphBatchResponse>> executeBatchRequest(IEnumerable<GraphBatchRequest> requests, bool useBetaEndpoint = false, int retryCount = 5)
        {
            // Each batch starts with the full budget again, and retryCount counts sends per batch.
            // E.g. with 5, a batch throttled every time is sent five times, waiting after each
            // send, and then the call throws.
            var initialRetryCount = retryCount;

            List<GraphBatchRequest> allRequests = requests.ToList();

            int maxRequestCountPerBatch = 20;
            int page = 0;

            List<GraphBatchResponse> batchResponses = new List<GraphBatchResponse>();

            // The first batch takes items 0 to 19; later batches skip page*20, e.g. page 2 takes
            // items 40 to 59.
            var batchRequests = allRequests.Skip(page * maxRequestCountPerBatch).Take(maxRequestCountPerBatch)
                .ToList();
            
            List<GraphBatchRequest> requestsToExecute = null;

            do
            {
                retryCount = initialRetryCount;
                // requestsToExecute is the same list object as batchRequests, not a copy.
                requestsToExecute = batchRequests;

                bool isThrottled;
                string lastErrorMessage = "";

                do
                {
                    int retryAfterValueInMiliseconds = 0;

                    // The list is serialized into the JSON body before it is cleared below. The
                    // body therefore keeps this round's requests while the list is reused to
                    // collect the ones to resend.
                    var content = new JObject
                    {
                        ["requests"] = JToken.FromObject(requestsToExecute)
                    };

                    requestsToExecute.Clear();
                    isThrottled = false;

                    var graphEndpoint = (useBetaEndpoint)
                        ? "beta"
                        : "v1.0";

                    try
                    {
                        var token = PointAuthenticationContext.GetGraphApiAccessToken();
                        var uri = new Uri(new Uri(MicrosoftApiResources.GetGraphApiEndPoint(PointAuthenticationContext.AzureEnvironment)), graphEndpoint + "/$batch");

                        using (
                            HttpResponseMessage response = await _httpClientFactory
                                .SendAsync(HttpMethod.Post, uri, token.AccessToken, content))
                        {
                            var responseString = await response.Content.ReadAsStringAsync();

                            try
                            {
                                var result = JObject.Parse(responseString);

                                // A non-success status on the batch call itself fails the call
                                // with the answer's text.
                                if (response.IsSuccessStatusCode)
                                {
                                    var responses = result["responses"]
                                        .ToObject<List<GraphBatchResponse>>();

                                    foreach (var batchResponse in responses)
                                    {
                                        // Only throttled sub-responses are resent; any other
                                        // status, errors included, is returned to the caller as a
                                        // normal response.
                                        if (batchResponse.Status == 429 || batchResponse.Status == 503)
                                        {
                                            if (batchResponse.Body != null)
                                                lastErrorMessage = batchResponse.Body.ToString();

                                            isThrottled = true;

                                            requestsToExecute.Add(allRequests.First(x => x.Id == batchResponse.Id));

                                            int retryAfterValue = 0;

                                            if (batchResponse.Headers != null)
                                            {
                                                // Retry-After is read as whole seconds and turned
                                                // into milliseconds; a missing, non-integer or zero
                                                // value leaves 0 for this response.
                                                if (batchResponse.Headers.TryGetValue("Retry-After", StringComparison.OrdinalIgnoreCase, out var value) && int.TryParse(value.ToString(), out var parsedAfterRetryValue))
                                                {
                                                    if (parsedAfterRetryValue != 0) retryAfterValue = parsedAfterRetryValue * 1000;
                                                }
                                                    
                                            }

                                            // The round waits for the largest Retry-After among
                                            // its throttled responses, e.g. 2 and 10 seconds give
                                            // 10000 ms.
                                            if (retryAfterValue > retryAfterValueInMiliseconds) retryAfterValueInMiliseconds = retryAfterValue;

                                        }
                                        else
                                        {
                                            batchResponses.Add(batchResponse);
                                        }
                                    }
                                }
                                else throw new Exception(responseString);


                            }
                            catch (JsonReaderException ex)
                            {
                                LogManager.WriteException(ex, "Error while parsing response: \n" + responseString, true);
                                // The raw body is logged before rethrowing, and the outer catch
                                // then logs the exception again.
                                throw;
                            }


                        }
                    }
                    catch (Exception ex)
                    {
                        // Logged and passed on, so the pages read so far are not taken for all.
                        LogManager.WriteException(ex, "", false);
                        // Any failure, including a non-success status on the $batch call itself,
                        // ends the whole call, and responses from earlier batches are not
                        // returned.
                        throw;
                    }

                    if (isThrottled)
                    {
                        retryCount--;

                        if (retryAfterValueInMiliseconds <= 0)
                        {
                            // With no usable Retry-After, the factory derives the wait from the
                            // attempt number: 1 after the first throttled round, 2 after the
                            // second, and so on.
                            retryAfterValueInMiliseconds =
                                _httpClientFactory.GetRetryAfterValueWithoutHeader(initialRetryCount - retryCount);
                        }
                        
                        var urlString = "URLS:" + Environment.NewLine + string.Join(Environment.NewLine,
                                            requestsToExecute.Select(r => r.Url));
                        
                        LogManager.WriteEntry(
                            $"Requests have been throttled! retrying after {retryAfterValueInMiliseconds / 1000} seconds. {Environment.NewLine}{urlString}",
                            EventLogEntryType.Warning, true, false);

                        // The wait also happens after the last allowed send, before the loop gives
                        // up.
                        await Task.Delay(retryAfterValueInMiliseconds);
                    }

                } while (isThrottled && retryCount > 0 && requestsToExecute.Any()); // If we are still throttled when out of retries then do an exception

                // Requests still pending after the budget is used up make the call fail with the
                // last throttled body seen.
                if (requestsToExecute.Any())
                {
                    throw new Exception("Requests have been throttled, retry count exceeded! " + lastErrorMessage);
                }

                page++;

                batchRequests = allRequests.Skip(page * maxRequestCountPerBatch).Take(maxRequestCountPerBatch)
                    .ToList();

            } while (batchRequests.Any());

            return batchResponses;
        }

        /// <summary>
        /// Flattens a Graph directory object that is a user, group or service principal into one
        /// member record; any other type leaves every property at its default.
        /// </summary>
        protected class GroupMember : IMsGraphGroupMember
        {
            public GroupMember(DirectoryObject dObj, bool isOwner = false)
            {
                if (SPOUtils.IsDirectoryObjectType(dObj, MsGraphGroupMemberTypeEnum.User))
                {
                    var user = dObj as User;

                    this.DisplayName = user.DisplayName;
                    // A user with no AccountEnabled value counts as enabled.
                    this.AccountEnabled = user.AccountEnabled.GetValueOrDefault(true);
                    this.Id = user.Id;
                    this.Mail = user.Mail;
                    this.Type = MsGraphGroupMemberTypeEnum.User;
                    this.UserPrincipalName = user.UserPrincipalName;
                    this.IsOwner = isOwner;
                }

                else if (SPOUtils.IsDirectoryObjectType(dObj, MsGraphGroupMemberTypeEnum.Group))
                {
                    var group = dObj as Group;

                    this.DisplayName = group.DisplayName;
                    // Groups have no enabled flag here and are always treated as enabled.
                    this.AccountEnabled = true;
                    this.Id = group.Id;
                    this.Mail = group.Mail;
                    this.Type = MsGraphGroupMemberTypeEnum.Group;
                    this.IsOwner = isOwner;
                }

                else if (SPOUtils.IsDirectoryObjectType(dObj, MsGraphGroupMemberTypeEnum.ServicePrincipal))
                {
                    this.Id = dObj.Id;
                    this.Type = MsGraphGroupMemberTypeEnum.ServicePrincipal;

                    // NOTE: We need to take from additional data as ServicePrincipals without the property "AccountEnabled" explicitly set cannot be
                    // mapped from the entity class.

                    if (dObj.AdditionalData == null)
                    {
                     
                        // With no AdditionalData the typed ServicePrincipal properties are used,
                        // and a missing AccountEnabled counts as enabled.
                        var sPrincp = dObj as ServicePrincipal;

                        this.DisplayName = sPrincp.DisplayName;
                        var accountEnabled = sPrincp?.AccountEnabled;

                        this.AccountEnabled =
                            accountEnabled.HasValue ? accountEnabled.GetValueOrDefault() : true;

                        return;
                    }



                    if (dObj.AdditionalData.TryGetValue("displayName", out var dn))
                    {
                        this.DisplayName = dn?.ToString() ?? "";
                    }

                    if (dObj.AdditionalData.TryGetValue("accountEnabled", out var ae))
                    {
                        // The value may arrive as a JValue wrapping a bool or as a boxed bool;
                        // anything else counts as enabled. If the key is absent, AccountEnabled
                        // keeps the bool default false, and DisplayName stays null when
                        // displayName is absent.
                        var accountEnabled = ((ae as JValue)?.Value as bool?) ?? (ae as bool?);

                        this.AccountEnabled =
                            accountEnabled.HasValue ? accountEnabled.GetValueOrDefault() : true;
                    }
                    

                }
            }

            public string DisplayName { get; set; }

            public bool AccountEnabled { get; set; }

            public string Id { get; set; }

            public string Mail { get; set; }

            public MsGraphGroupMemberTypeEnum Type { get; set; }

            public string UserPrincipalName { get; set; }

            public bool IsOwner { get; set; }
        }

        /// <summary>
        /// Deserializes each response body to T and stores it under the response Id, skipping
        /// responses without a body. A later response with the same Id replaces the earlier entry,
        /// so for paged requests the lookup keeps the last page under each Id.
        /// </summary>
        protected void defaultResponseConverter<T>(List<GraphBatchResponse> responses, Dictionary<string, T> lookup) where T: class
        {
            responses.ForEach(response =>
            {
                var body = response.Body;

                if (body == null)
                    return;

                var returnObj = JsonConvert.DeserializeObject(body.ToString(), typeof(T)) as T;

                lookup[response.Id] = returnObj;
            });
        }

        /// <summary>
        /// Runs batch requests and follows paging. Every 200 response, plus 404 when
        /// propagate404Status is set, is kept, and if its body has a next link a follow-up GET with
        /// the same Id is queued for the next round. Rounds repeat until no next links remain.
        /// responseConverter then gets all kept responses at once, so the pages of one request
        /// appear as several responses sharing an Id.
        /// </summary>
        protected async Task executePagedBatchRequest(IEnumerable<GraphBatchRequest> batchRequests, Action<List<GraphBatchResponse>> responseConverter, bool useBetaEndpoint = false, int retryCount = 5, bool propagate404Status = false)
        {
            List<GraphBatchRequest> requests = batchRequests.ToList();

            List<GraphBatchResponse> responses = new List<GraphBatchResponse>();

            while (requests.Any())
            {
                var graphResponses = await executeBatchRequest(requests, useBetaEndpoint, retryCount);
                requests = new List<GraphBatchRequest>();

                foreach (var graphResponse in graphResponses)
                {
                    if (graphResponse != null)
                    {
                        // Other statuses are dropped here without error; throttling has already
                        // been handled in executeBatchRequest.
                        if (graphResponse.Status == 200 || (propagate404Status && graphResponse.Status == 404))
                        {
                            responses.Add(graphResponse);

                            var body = graphResponse.Body;

                            body.TryGetValue("odata.nextLink", out var nextLink);

                            // Data can have either "@odata" or "odata." as prefix 
                            if (nextLink == null) body.TryGetValue("@odata.nextLink", out nextLink);

                            if (nextLink != null)
                            {
                                var uri = nextLink.ToString();

                                string graphEndpoint = (useBetaEndpoint)
                                    ? "beta"
                                    : "v1.0";

                                uri = uri.Replace("https://graph.microsoft.com/" + graphEndpoint + "/", "");

                                // Reusing the response Id ties every page to its original request
                                // for the converter.
                                var request = new GraphBatchRequest()
                                {
                                    Id = graphResponse.Id,
                                    Method = "GET",
                                    Url = uri
                                };

                                requests.Add(request);
                            }
                        }
                        

                    }
                }
            }

            responseConverter(responses);
        }
        
        /// <summary>
        /// Runs the request. On a Graph ServiceException with status 429 or 503, it waits the time
        /// the factory derives from the response headers and runs the request again with one fewer
        /// retry. With the default 5 the request can run up to six times; other errors, and
        /// throttling with no retries left, are rethrown.
        /// </summary>
        protected async Task<T> executeRequestAsync<T>(Func<Task<T>> request, int retryCount = 5)
        {
            try
            {
                return await request.Invoke().ConfigureAwait(false);
            }
            catch (ServiceException ex)
            {
                if (ex.StatusCode == (System.Net.HttpStatusCode) 429 || ex.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    if (retryCount > 0)
                    {
                        int retryAfterValue = _httpClientFactory.GetRetryAfterValue(ex.ResponseHeaders);
                        LogManager.WriteEntry($"Requests have been throtthled! retrying after {retryAfterValue / 1000} seconds", EventLogEntryType.Warning);
                        await Task.Delay(retryAfterValue).ConfigureAwait(false);
                        return await executeRequestAsync(request, retryCount - 1).ConfigureAwait(false);
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Same retry rule for requests with no result: a 429 or 503 ServiceException is retried
        /// after the header-derived wait, up to retryCount more times, and anything else is
        /// rethrown.
        /// </summary>
        protected async Task executeRequestAsync(Func<Task> request, int retryCount = 5)
        {
            try
            {
                await request.Invoke().ConfigureAwait(false);
            }

            catch (ServiceException ex)
            {
                if (ex.StatusCode == (System.Net.HttpStatusCode) 429 || ex.StatusCode == HttpStatusCode.ServiceUnavailable)
                {
                    if (retryCount > 0)
                    {
                        int retryAfterValue = _httpClientFactory.GetRetryAfterValue(ex.ResponseHeaders);
                        LogManager.WriteEntry($"Requests have been throtthled! retrying after {retryAfterValue / 1000} seconds", EventLogEntryType.Warning);
                        await Task.Delay(retryAfterValue).ConfigureAwait(false);
                        await executeRequestAsync(request, retryCount - 1).ConfigureAwait(false);
                        return;
                    }
                }

                throw;
            }
        }

        /// <summary>
        /// Returns the body's value array from a Graph collection response; null when there is no
        /// body, and JObject.GetValue also gives null when the key is absent.
        /// </summary>
        protected JToken GetValueFromResponse(GraphBatchResponse response)
        {
            var body = response.Body;
            if(body == null) return null;
            
            return body.GetValue("value");
        }
    }
}
