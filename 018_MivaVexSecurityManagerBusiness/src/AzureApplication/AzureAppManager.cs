/*
 * Registers and updates Azure AD applications through Microsoft Graph v1.0 and gives them
 * tenant-wide consent, using one access token held from construction and an IHttpClientFactory
 * passed into every call. Most calls go through sendAsync, which throws when Graph refuses a
 * request. The update and logo calls instead log the refusal and return false, so their caller
 * decides what to do. GrantAdminConsentAsync first makes sure that the application and each
 * resource it asks for have service principals in the tenant, because consent grants and app role
 * assignments are keyed by service principal object ids, not by app ids.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;
using MivaVex.SecurityManager.Base.Utilities;
using MivaVex.SecurityManager.Business.Audit.Helpers;
using MivaVex.SecurityManager.SPO;
using MivaVex.SecurityManager.SPO.Authentication;
using MivaVex.SecurityManager.SPO.Graph.GraphLoaders.Utils;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MivaVex.SecurityManager.Business.AzureApplication
{
    using AzureApplication = MivaVex.SecurityManager.Business.Audit.Helpers.AzureApplication;

    /// <summary>
    /// Registers applications through Microsoft Graph with the access token of the tenant's
    /// admin. Admin consent is given as Graph records it: a delegated permission grant for all
    /// principals per resource, and an app role assignment per application permission.
    /// </summary>
    public class AzureAppManager : IAzureAppManager
    {
        /// <summary>
        /// The application's logo, uploaded when this file exists in the application data folder.
        /// </summary>
        public const string LogoFileName = "AzureAppLogo.png";

        /// <summary>
        /// The admin's token is sent with every request; nothing in this class renews it.
        /// </summary>
        private readonly string _accessToken;
        /// <summary>
        /// This is the Graph endpoint of the Production cloud only. The base ends with "/v1.0/", so
        /// the relative URLs below start without a slash.
        /// </summary>
        private readonly string _graphBaseUrl = MicrosoftApiResources.GetGraphApiEndPoint(AzureCloudEnvironment.Production) + "/v1.0/";

        public AzureAppManager(string accessToken)
        {
            _accessToken = accessToken;
        }

        public async Task<AzureApplication> GetAzureApplicationByNameAsync(IHttpClientFactory client, string displayName)
        {
            // Single quotes in the name are doubled, as OData requires inside a string literal;
            // "Team's App" is sent as 'Team''s App'.
            string json = await sendAsync(client, HttpMethod.Get, $"applications?$filter=displayName eq '{displayName.Replace("'", "''")}'", null);
            // When several applications share the display name, the first one Graph lists is used.
            // A missing or empty value list gives null, which AzureAppPreparer treats as "create
            // one".
            return AzureApplicationResponse.FromJson(json).Value?.FirstOrDefault();
        }

        public async Task<AzureApplication> CreateAzureServiceApplicationAsync(IHttpClientFactory client, AzureApplication application)
        {
            // The returned object is the application as Graph created it, including the ids Graph
            // generated for it.
            string json = await sendAsync(client, HttpMethod.Post, "applications", application.ToJson());
            return JsonConvert.DeserializeObject<AzureApplication>(json, AzureAppConverter.Settings);
        }

        public async Task<bool> UpdateAzureServiceApplicationAsync(IHttpClientFactory client, string objectId, AzureApplication application)
        {
            // This call bypasses sendAsync. A refused patch is logged with its status and body and
            // reported as false rather than thrown.
            HttpResponseMessage response = await client.SendAsync(new HttpMethod("PATCH"), new Uri(_graphBaseUrl + $"applications/{objectId}"), _accessToken,
                new StringContent(application.ToJson(), Encoding.UTF8, "application/json"));
            if (!response.IsSuccessStatusCode)
            {
                LogManager.WriteError($"Updating the Azure application {objectId} failed: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            }
            return response.IsSuccessStatusCode;
        }

        public async Task<bool> UpsertAzureServiceApplicationLogoAsync(IHttpClientFactory client, string objectId)
        {
            string logoPath = Path.Combine(AppProperties.ApplicationDataFolder, LogoFileName);
            // A missing logo file is not an error: no request is sent and the result is false.
            if (!File.Exists(logoPath))
            {
                return false;
            }

            // The whole file is read into memory and sent as image/png. Graph's PUT on the logo
            // replaces any logo already set.
            ByteArrayContent logo = new ByteArrayContent(File.ReadAllBytes(logoPath));
            logo.Headers.ContentType = new MediaTypeHeaderValue("image/png");
            HttpResponseMessage response = await client.SendAsync(HttpMethod.Put, new Uri(_graphBaseUrl + $"applications/{objectId}/logo"), _accessToken, logo);
            if (!response.IsSuccessStatusCode)
            {
                LogManager.WriteError($"Uploading the logo of the Azure application {objectId} failed: {(int)response.StatusCode} {await response.Content.ReadAsStringAsync()}");
            }
            return response.IsSuccessStatusCode;
        }

        /// <summary>
        /// Delegated permissions: one grant for all principals per resource, holding the scope
        /// names; an existing grant gets the scope patched. Application permissions: every role not
        /// yet assigned to the application's service principal is assigned.
        /// </summary>
        public async Task GrantAdminConsentAsync(IHttpClientFactory client, string appId, List<RequiredResourceAccess> delegatedPermissions, List<RequiredResourceAccess> applicationPermissions)
        {
            // clientId is the object id of the application's own service principal in this tenant,
            // not its appId.
            string clientId = await ensureServicePrincipalAsync(client, appId);

            foreach (RequiredResourceAccess resource in delegatedPermissions)
            {
                string resourceId = await ensureServicePrincipalAsync(client, resource.ResourceAppId);
                // The scope is the permission names, joined with spaces, for the ids listed under
                // this resource. Two ids that map to User.Read and Sites.Read.All give "User.Read
                // Sites.Read.All".
                string scope = string.Join(" ", resource.ResourceAccess.Select(x => MivaVexAzureAppBase.GetAzurePermissionInfo(x.Id).Name));

                // Only a grant with ConsentType AllPrincipals counts. A per-user grant for the
                // same client and resource is left alone, and a tenant-wide grant is posted next
                // to it.
                OAuth2PermissionGrant existingGrant = (await getValuesAsync<OAuth2PermissionGrant>(client,
                    $"oauth2PermissionGrants?$filter=clientId eq '{clientId}' and resourceId eq '{resourceId}'"))
                    .FirstOrDefault(x => x.ConsentType == "AllPrincipals");

                if (existingGrant != null)
                {
                    // The new scope replaces the old grant's scope, so scopes that are no longer
                    // requested drop out of it.
                    await sendAsync(client, new HttpMethod("PATCH"), $"oauth2PermissionGrants/{existingGrant.Id}", new OAuth2PermissionGrant { Scope = scope }.ToJson());
                    continue;
                }

                await sendAsync(client, HttpMethod.Post, "oauth2PermissionGrants", new OAuth2PermissionGrant
                {
                    ClientId = clientId,
                    ConsentType = "AllPrincipals",
                    ResourceId = resourceId,
                    Scope = scope
                }.ToJson());
            }

            // With no application permissions, the service principal's role assignments are not
            // even listed.
            if (!applicationPermissions.Any())
            {
                return;
            }

            // The existing assignments are read once, so checking each role below costs no extra
            // request.
            AppRoleAssignment[] existingAssignments = await getValuesAsync<AppRoleAssignment>(client, $"servicePrincipals/{clientId}/appRoleAssignments");

            foreach (RequiredResourceAccess resource in applicationPermissions)
            {
                string resourceId = await ensureServicePrincipalAsync(client, resource.ResourceAppId);

                foreach (ResourceAccess role in resource.ResourceAccess)
                {
                    // A role counts as assigned when both the resource service principal and the
                    // role id match; the id text is compared ignoring case.
                    if (existingAssignments.Any(x => x.ResourceId == resourceId && string.Equals(x.AppRoleId, role.Id, StringComparison.OrdinalIgnoreCase)))
                    {
                        continue;
                    }

                    // The assignment is posted under the application's own service principal,
                    // which is also its principal.
                    await sendAsync(client, HttpMethod.Post, $"servicePrincipals/{clientId}/appRoleAssignments", new AppRoleAssignment
                    {
                        PrincipalId = clientId,
                        ResourceId = resourceId,
                        AppRoleId = role.Id
                    }.ToJson());
                }
            }
        }

        /// <summary>
        /// The object id of the tenant's service principal of the application, created when the
        /// tenant has none yet.
        /// </summary>
        private async Task<string> ensureServicePrincipalAsync(IHttpClientFactory client, string appId)
        {
            // The service principal is looked up by appId. When more than one matches, the first
            // is used.
            JObject[] servicePrincipals = await getValuesAsync<JObject>(client, $"servicePrincipals?$filter=appId eq '{appId}'");
            if (servicePrincipals.Any())
            {
                return (string)servicePrincipals[0]["id"];
            }

            // A new service principal is posted with only its appId. The id in Graph's answer is
            // its object id.
            string json = await sendAsync(client, HttpMethod.Post, "servicePrincipals", new JObject { ["appId"] = appId }.ToString(Formatting.None));
            return (string)JObject.Parse(json)["id"];
        }

        private async Task<T[]> getValuesAsync<T>(IHttpClientFactory client, string relativeUrl)
        {
            string json = await sendAsync(client, HttpMethod.Get, relativeUrl, null);
            // Graph wraps list results in a "value" array. When that property is missing, the
            // result is an empty array rather than null.
            return JsonConvert.DeserializeObject<JObject>(json, AzureAppConverter.Settings)["value"]?.ToObject<T[]>(JsonSerializer.Create(AzureAppConverter.Settings)) ?? new T[0];
        }

        /// <summary>
        /// Sends the JSON body (if any) to Graph and returns the answer's text; a refused request
        /// throws with Graph's answer.
        /// </summary>
        private async Task<string> sendAsync(IHttpClientFactory client, HttpMethod method, string relativeUrl, string jsonBody)
        {
            // A null body sends no content at all, as the GET calls need.
            HttpContent content = jsonBody == null ? null : new StringContent(jsonBody, Encoding.UTF8, "application/json");
            HttpResponseMessage response = await client.SendAsync(method, new Uri(_graphBaseUrl + relativeUrl), _accessToken, content);
            // The body is read before the status is checked, so a refusal's text ends up in the
            // exception message.
            string responseContent = response.Content == null ? string.Empty : await response.Content.ReadAsStringAsync();

            if (!response.IsSuccessStatusCode)
            {
                // Any refusal throws. In GrantAdminConsentAsync this stops the run, and the grants
                // made before it stay in place.
                throw new Exception($"Microsoft Graph refused {method} {relativeUrl}: {(int)response.StatusCode} {responseContent}");
            }

            return responseContent;
        }
    }
}
